namespace MIRAVIK
{
	/// <summary>
	/// One rule of the race, run by RuleManager. A rule runs until it decides a result and then
	/// stays finished until the next start or a continue.
	/// </summary>
	public abstract class Rule
	{
		public enum Result
		{
			Success,
			Failed,
		}

		private bool finished_ = false;
		private Result result_ = Result.Failed;

		public bool Finished { get { return finished_; } }

		/// <summary>
		/// Only meaningful once Finished; until then it is Failed, never Success.
		/// </summary>
		public Result GetResult()
		{
			return result_;
		}

		/// <summary>
		/// Called at every start, retries included.
		/// </summary>
		public virtual void ReadyForStart()
		{
			Clear();
		}

		/// <summary>
		/// Called once per frame of play while the rule has not finished.
		/// </summary>
		public abstract void Update();

		/// <summary>
		/// The race goes on after a continue, so the rule runs again.
		/// </summary>
		public virtual void Continue()
		{
			Clear();
		}

		protected void Finish(Result result)
		{
			finished_ = true;
			result_ = result;
		}

		private void Clear()
		{
			finished_ = false;
			result_ = Result.Failed;
		}
	}
}
