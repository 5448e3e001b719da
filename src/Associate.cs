/*
 * Holds one generated contact for a bounty job: a random name, a random building on a random
 * planet, and counters and a waiting window that other code advances. The constructor picks the
 * location by scanning the global universe for planets, then scanning that planet's entities for
 * buildings. Both scans compare exact runtime types, so subclasses of Planet or Building are never
 * picked.
 */
using System;
using System.Collections.Generic;

namespace bounty1
{
	public class Associate
	{
		const int WAIT_BASETIME = 60 * 2;
		const int WAIT_VARTIME = 10;
		
		private string name;
		public string GetName { get { return name; } }
		
		private Building location;
		public Building GetLocation { get { return location; } }

		private int contacted; //has this person been contacted yet? if so, how much?
		public int GetContacted { get { return contacted; } }
		
		private int[] waitingTime; //start, end
		public int[] GetWaitingTime { get { return waitingTime; } }
		
		private int meetingCount;
		public int GetMeetingCount { get { return meetingCount; } }
		
		private BountyJob owner;
		public BountyJob GetOwner { get { return owner; } }
		
		public Associate(BountyJob _owner)
		{
			name = Globals.nameGenerator.GenerateAssociateName();
			location = GetBuilding();
			
			// Both slots stay 0 until SetWaitingTime fills them, so a fresh associate reports an
			// empty window from 0 to 0.
			waitingTime = new int[2];
			waitingTime[0] = 0;
			waitingTime[1] = 0;
			
			owner = _owner;
		}
		
		public void SetWaitingTime(int startTime)
		{
			waitingTime[0] = startTime;
			// The end time is 120 plus 0..9 after the start, in whatever units the caller passes.
			waitingTime[1] = startTime + WAIT_BASETIME + Helpers.RandInt(0, WAIT_VARTIME);
		}
		
		public void IncreaseMeetingCount()
		{
			meetingCount++;
		}
		
		public void IncreaseContactValue()
		{
			contacted++;
		}
		
		private Building GetBuilding()
		{
			//Pick a planet randomly
			List<BaseEntity> planets = new List<BaseEntity>();
			
			for (int i = 0; i < Globals.universescape.GetEntities.Length; i++)
			{
				if (Globals.universescape.GetEntities[i].GetType() == typeof(Planet))
				{
					planets.Add(Globals.universescape.GetEntities[i]);
				}
			}
			
			// The index is drawn once, and every lookup in the loop below reuses it, so the
			// planet's entity list is read through the same planet on each step.
			int randomplanet = Helpers.RandInt(0, planets.Count);
			
			//Pick a building randomly
			List<BaseEntity> buildings = new List<BaseEntity>();
			
			for (int i = 0; i < ((Planet)planets[randomplanet]).GetEntities.Count; i++)
			{
				if (((Planet)planets[randomplanet]).GetEntities[i].GetType() == typeof(Building))
				{
					buildings.Add(((Planet)planets[randomplanet]).GetEntities[i]);
				}
			}
			
			int randombuilding = Helpers.RandInt(0, buildings.Count);
			
			return (Building)buildings[randombuilding];
		}
	}
}
