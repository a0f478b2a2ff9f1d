// Part of the engine stand-in: calls a script's messages (Awake, Update, SendMessage targets...) by name, private ones too.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string), MethodInfo> noArgs = new Dictionary<(Type, string), MethodInfo>();

		static MethodInfo FindMethod(Type type, string name, Func<MethodInfo, bool> match)
		{
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (var m in t.GetMethods(Flags))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && match(m)) return m;
				}
			}
			return null;
		}

		static MethodInfo NoArgs(Type type, string name)
		{
			if (!noArgs.TryGetValue((type, name), out var m))
			{
				m = FindMethod(type, name, x => x.GetParameters().Length == 0);
				noArgs[(type, name)] = m;
			}
			return m;
		}

		// Calls the message if the script has it; an exception is logged, as the engine does.
		internal static object Call(MonoBehaviour target, string name)
		{
			var m = NoArgs(target.GetType(), name);
			if (m == null) return null;
			return Invoke(m, target, null);
		}

		static object Invoke(MethodInfo m, object target, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		// SendMessage: a method taking the value, else one taking nothing.
		internal static bool Send(MonoBehaviour target, string name, object value)
		{
			Type type = target.GetType();
			var one = FindMethod(type, name, x =>
			{
				var ps = x.GetParameters();
				return ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null : ps[0].ParameterType.IsInstanceOfType(value));
			});
			if (one != null)
			{
				Invoke(one, target, new[] { value });
				return true;
			}
			var none = NoArgs(type, name);
			if (none != null)
			{
				Invoke(none, target, null);
				return true;
			}
			return false;
		}
	}
}
