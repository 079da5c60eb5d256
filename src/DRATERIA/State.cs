/*
 * Holds a current state value plus an integer sub-step; setting the state resets the sub-step to
 * 0, and IsState compares using Equals.
 */
using System;

namespace DRATERIA
{
	public struct State<T>
	{
		private T state_;
		private int stateMode_;

		public void SetState(T value)
		{
			state_ = value;
			stateMode_ = 0;
		}

		public T GetState()
		{
			return state_;
		}

		public bool IsState(T value)
		{
			return state_.Equals(value);
		}

		public void SetStateMode(int value)
		{
			stateMode_ = value;
		}

		public int GetStateMode()
		{
			return stateMode_;
		}

	}
}
