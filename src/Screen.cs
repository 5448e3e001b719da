/*
 * Base for game screens with a transition lifecycle. A screen moves from TransitionOn to Active as
 * its transition value rises to 1. ExitScreen starts TransitionOff, during which the value falls
 * until the screen becomes Deactivated. Subclasses override the empty hooks and must call
 * base.Update for the transition to advance.
 */
using System.Windows.Forms;
using Tao.OpenGl;
using SFML;
using SFML.Window;
using SFML.Graphics;
using SFML.Audio;

namespace bounty1
{
	public abstract class Screen
	{
		/// <summary>
		/// Fade-in and fade-out durations, in the same units as elapsedTime.
		/// </summary>
		public int transitionOnTime = 200;
		public int transitionOffTime = 100;
		
		private ScreenState state;
		public ScreenState State { get { return state; } }
		
		private float transition = 0.0f;
		public float Transition { get { return transition; } }

		private ScreenManager screenManager;
		public ScreenManager Screenmanager { get { return screenManager; } }
		
		public virtual void Initialize()
		{
			
		}
		
		public void SetScreenManager(ScreenManager mgr)
		{
			screenManager = mgr;
		}
		
		public virtual void ExitScreen()
		{
			state = ScreenState.TransitionOff;
		}
		
		/// <summary>
		/// Skips the exit transition and deactivates the screen at once.
		/// </summary>
		public virtual void KillScreen()
		{
			state = ScreenState.Deactivated;
		}
		
		public virtual void Exited()
		{
		}
		
		public virtual void PositionMenuItems()
		{
		}
		
		public virtual void LostFocus()
		{
		}
		
		public virtual void Update(int elapsedTime)
		{
			UpdateTransition(elapsedTime);
		}
		
		public virtual void UpdateInput(int elapsedTime)
		{
			
		}
		
		private void UpdateTransition(int elapsedTime)
		{
			if (state == ScreenState.TransitionOn)
            {
                transition = Helpers.Transition(elapsedTime, transition, transitionOnTime);
                if (transition >= 1.0f)
                {
                    state = ScreenState.Active;
                }
            }
            else if (state == ScreenState.TransitionOff)
            {
                // The off duration is passed negated, and the state changes once the value reaches
                // 0.
                transition = Helpers.Transition(elapsedTime, transition, -transitionOffTime);
                if (transition <= 0.0f)
                {
                    state = ScreenState.Deactivated;
                }
            }
		}

		public virtual void Draw2D(int elapsedTime)
		{
			
		}
		
		public virtual void Draw3D(int elapsedTime)
		{
			
		}
	} //Screen
} //namespace
