/*
 * Routes named messages to registered Unity components. AddReceiver files a component under a
 * method name, and SendMessage wraps the sender and data in Param or ParamObject and forwards it
 * through Component.SendMessage to every component in that name's set. During a send, destroyed
 * components are dropped, and a name whose set becomes empty is removed, so the table only holds
 * names with at least one receiver.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DRATERIA
{
	public class SendMessageManager
	{
		private static SendMessageManager instance_;

		/// <summary>
		/// Keyed by method name; because the set is a HashSet, registering the same component twice
		/// under one name stores it once.
		/// </summary>
		private Dictionary<string, HashSet<Component>> receiverList_ = new Dictionary<string, HashSet<Component>>();

		public SendMessageManager()
		{
		}

		public static SendMessageManager Instance
		{
			// Created lazily on first access; Clear empties the table but keeps this object.
			get { return instance_ ?? (instance_ = new SendMessageManager()); }
		}

		public void Clear()
		{
			receiverList_.Clear();
		}

		public void AddReceiver(Component receiver, string methodName)
		{
			HashSet<Component> receivers = null;
			if (!receiverList_.TryGetValue(methodName, out receivers))
			{
				receivers = new HashSet<Component>();
				receiverList_.Add(methodName, receivers);
			}

			receivers.Add(receiver);
		}

		public void RemoveReceiver(Component receiver, string methodName)
		{
			HashSet<Component> receivers = null;
			if (!receiverList_.TryGetValue(methodName, out receivers))
				return;

			receivers.Remove(receiver);
			if (receivers.Count == 0)
				receiverList_.Remove(methodName);
		}

		public void SendMessage(Component sender, string methodName, Hashtable data)
		{
			HashSet<Component> receivers = null;
			if (!receiverList_.TryGetValue(methodName, out receivers))
				return;

			Param param = new Param(sender, data);
			receivers.RemoveWhere(component =>
			{
				// A destroyed component tests false here, so it is removed from the set instead of
				// being sent to.
				if (!component)
					return true;

				component.SendMessage(methodName, param, SendMessageOptions.DontRequireReceiver);

				return false;
			});

			if (receivers.Count == 0)
				receiverList_.Remove(methodName);
		}

		/// <summary>
		/// Chosen over the Hashtable overload whenever data's compile-time type is not Hashtable,
		/// so receivers get a ParamObject rather than a Param.
		/// </summary>
		public void SendMessage(Component sender, string methodName, object data)
		{
			HashSet<Component> receivers = null;
			if (!receiverList_.TryGetValue(methodName, out receivers))
				return;

			ParamObject param = new ParamObject(sender, data);
			receivers.RemoveWhere(component =>
			{
				if (!component)
					return true;

				component.SendMessage(methodName, param, SendMessageOptions.DontRequireReceiver);

				return false;
			});

			if (receivers.Count == 0)
				receiverList_.Remove(methodName);
		}

		public struct Param
		{
			private Component sender_;
			private Hashtable data_;

			public Param(Component aSender, Hashtable aData)
			{
				sender_ = aSender;
				data_ = aData;
			}

			public Component Sender
			{
				get { return sender_; }
			}

			public Hashtable Data
			{
				get { return data_; }
			}
		}

		public struct ParamObject
		{
			private Component sender_;
			private object data_;

			public ParamObject(Component aSender, object aData)
			{
				sender_ = aSender;
				data_ = aData;
			}

			public Component Sender
			{
				get { return sender_; }
			}

			public object Data
			{
				get { return data_; }
			}
		}

	}
}
