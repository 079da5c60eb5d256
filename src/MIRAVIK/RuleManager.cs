namespace MIRAVIK
{
	/// <summary>
	/// Runs the race's rules. RaceController creates it with the scene and sets the rules,
	/// IngameState updates it every frame of play, and BBAController polls the result every frame.
	/// </summary>
	public class RuleManager : Singleton<RuleManager>
	{
		private Rule[] rules_ = new Rule[0];

		/// <summary>
		/// True once a rule has failed or every rule has finished.
		/// </summary>
		public bool Finished
		{
			get
			{
				if( rules_.Length == 0 )
				{
					return false;
				}
				bool allFinished = true;
				foreach( Rule rule in rules_ )
				{
					if( rule.Finished && rule.GetResult() == Rule.Result.Failed )
					{
						return true;
					}
					allFinished &= rule.Finished;
				}
				return allFinished;
			}
		}

		public void SetRules(Rule[] rules)
		{
			rules_ = rules ?? new Rule[0];
		}

		public void ReadyForStart()
		{
			foreach( Rule rule in rules_ )
			{
				rule.ReadyForStart();
			}
		}

		/// <summary>
		/// Updates each rule that has not finished. Nothing runs once the race is finished.
		/// </summary>
		public void Update()
		{
			if( Finished )
			{
				return;
			}
			foreach( Rule rule in rules_ )
			{
				if( !rule.Finished )
				{
					rule.Update();
				}
			}
		}

		/// <summary>
		/// Success only once every rule has finished with success. A running race is not a
		/// success, so this is Failed until then (BBAController polls it every frame of play and
		/// stops the pursuer on Success).
		/// </summary>
		public Rule.Result GetResult()
		{
			if( rules_.Length == 0 )
			{
				return Rule.Result.Failed;
			}
			foreach( Rule rule in rules_ )
			{
				if( !rule.Finished || rule.GetResult() == Rule.Result.Failed )
				{
					return Rule.Result.Failed;
				}
			}
			return Rule.Result.Success;
		}

		/// <summary>
		/// After a continue the race runs on, so every rule runs again.
		/// </summary>
		public void Continue()
		{
			foreach( Rule rule in rules_ )
			{
				rule.Continue();
			}
		}
	}
}
