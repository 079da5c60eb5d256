/*
 * Animator-driven colour source that cycles through three time slots. Each public ChangeTimeSlot
 * call moves the index 0→1→2→0, plays the animator state named for that index, and raises
 * OnChangeTimeSlot with the fade times of the matching TimeSlotData entry. Every LateUpdate raises
 * OnLateUpdate so subscribers can read Color.
 */
using MIRAVIK;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


namespace MIRAVIK
{
	public class StageColorAnimation: PauseTarget
	{
		[Serializable]
		public class TimeSlotData
		{
			public TimeSlot	TimeSlot;

			public float	FadeOutTime;

			public float	FadeInTime;
		}

		[SerializeField()]
		string[] timeSlotAnimeName = new string[3]{ "PopUp", "Noon", "Dusk2" };

		public Color Color;

		/// <summary>
		/// Starts with an empty handler, so raising it with no subscribers cannot throw.
		/// </summary>
		public event Action<StageColorAnimation>	OnLateUpdate = (obj) => {};

		[SerializeField()]
		TimeSlotData[] timeSlotDataArray_;
		/// <summary>
		/// Starts at 0, so the first ChangeTimeSlot call plays index 1.
		/// </summary>
		int timeSlotIndex = 0;

		public event Action<TimeSlot,float,float>	OnChangeTimeSlot = (timeslot,fadeout,fadein) => {};

		void LateUpdate()
		{
			OnLateUpdate(this);
		}

		/// <summary>
		/// Ignores indexes outside timeSlotDataArray_.
		/// </summary>
		void ChangeTimeSlot(int index)
		{
			if(timeSlotDataArray_ == null || index < 0 || index >= timeSlotDataArray_.Length)
			{
				return;
			}
			var data = timeSlotDataArray_[index];
			OnChangeTimeSlot(data.TimeSlot,data.FadeOutTime,data.FadeInTime);
		}

		public void ChangeTimeSlot()
		{
			timeSlotIndex++;
			if(timeSlotIndex >= 3)
			{
				timeSlotIndex = 0;
			}
			
			var animator = GetComponent<Animator>();

			animator.Play(this.timeSlotAnimeName[timeSlotIndex]);

			if(timeSlotDataArray_ != null)
			{
				for(int i=0;i<timeSlotDataArray_.Length;i++)
				{
					// Matches the enum's integer value against the slot index, so TimeSlot values
					// must line up with the animation name order.
					if((int)timeSlotDataArray_[i].TimeSlot == timeSlotIndex)
					{
						ChangeTimeSlot(i);
						break;
					}
				}
			}
		}

		
		public bool IsNight()
		{
			return timeSlotIndex == (int)TimeSlot.Night;
		}
	}
}
