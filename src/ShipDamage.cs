/*
 * Base type for intermittent ship faults: Update toggles between active and off on random timers.
 * Subclasses only set the fault type and display name. ShipDmg_Acceleration is the engine-damage
 * variant.
 */
using SFML;
using SFML.Audio;

namespace bounty1
{
	public abstract class ShipDamage
	{
		public enum	ShipDamageType {	acceleration,
										fuelLeak} ;

		protected enum	ShipDamageState {	off,
											active};

		protected ShipDamageType	shipDamageType;
		protected string	name;

		public string GetName { get { return name; } }
		protected ShipDamageState shipDamageState		= ShipDamageState.off;
		public bool GetIsActive { get { return shipDamageState == ShipDamageState.active; } }
		public ShipDamageType GetDamageType { get { return shipDamageType; } }

		/// <summary>
		/// Starts at 0, so the first Update switches the fault on at once.
		/// </summary>
		private int				timer;

		
		public ShipDamage()
		{

		}

		public virtual void Update(int elapsedTime)
		{
			timer -= elapsedTime;

			// Active spells last RandInt(200, 400) and pauses RandInt(1000, 2000). The refilled
			// timer keeps the second check from firing in the same call.
			if(shipDamageState == ShipDamageState.off && timer <= 0)
			{
				timer = Helpers.RandInt(200, 400);
				shipDamageState = ShipDamageState.active;
			}

			if(shipDamageState == ShipDamageState.active && timer <= 0)
			{
				timer = Helpers.RandInt(1000, 2000);
				shipDamageState = ShipDamageState.off;
			}
		}


		
	}

	public class ShipDmg_Acceleration : ShipDamage
	{
		public ShipDmg_Acceleration()
		{
			shipDamageType = ShipDamageType.acceleration;
			name = "ENGINE DAMAGE";
		}
	}
}
