// Stand-in for PlayMaker's FSM variables (namespace HutongGames.PlayMaker): named values, made on first ask.
using System;
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
	[Serializable] public abstract class NamedVariable { public string Name; }
	[Serializable] public class FsmBool : NamedVariable { public bool Value; }
	[Serializable] public class FsmInt : NamedVariable { public int Value; }
	[Serializable] public class FsmFloat : NamedVariable { public float Value; }
	[Serializable] public class FsmString : NamedVariable { public string Value = string.Empty; }

	[Serializable]
	public class FsmVariables
	{
		public List<NamedVariable> variables = new List<NamedVariable>();

		public FsmBool GetFsmBool(string name) { return Get<FsmBool>(name); }
		public FsmInt GetFsmInt(string name) { return Get<FsmInt>(name); }
		public FsmFloat GetFsmFloat(string name) { return Get<FsmFloat>(name); }
		public FsmString GetFsmString(string name) { return Get<FsmString>(name); }

		T Get<T>(string name) where T : NamedVariable, new()
		{
			foreach (NamedVariable v in variables)
				if (v.Name == name && v is T) return (T)v;
			T made = new T { Name = name };
			variables.Add(made);
			return made;
		}
	}
}
