// Stand-in for the game engine's legacy networking: one peer with no connections. Calls meant for
// this peer run here; calls meant for the others reach nobody.
using System;
using System.Reflection;

namespace UnityEngine
{
	public enum RPCMode { Server, Others, OthersBuffered, All, AllBuffered }

	public struct NetworkPlayer
	{
		readonly int index;
		public NetworkPlayer(int index) { this.index = index; }
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
		public override bool Equals(object o) { return o is NetworkPlayer && ((NetworkPlayer)o).index == index; }
		public override int GetHashCode() { return index; }
		public override string ToString() { return index.ToString(); }
	}

	public struct NetworkMessageInfo {}

	public class BitStream
	{
		public bool isWriting;
		/// <summary>
		/// Serialize leaves the value untouched and the stream empty in this stub, unlike Unity,
		/// which writes the value when writing and reads into it when reading.
		/// </summary>
		public void Serialize(ref bool value) {}
		public void Serialize(ref float value) {}
	}

	public static class Network
	{
		public static bool isServer { get { return false; } }
		public static bool isClient { get { return false; } }
		public static NetworkPlayer[] connections { get { return new NetworkPlayer[0]; } }
		public static NetworkPlayer player { get { return new NetworkPlayer(-1); } }
		public static void Disconnect() {}
		public static void Disconnect(int timeout) {}
		public static void RemoveRPCsInGroup(int group) {}
	}

	public class NetworkView : Behaviour
	{
		public int group;

		public void RPC(string name, RPCMode mode, params object[] args)
		{
			if (mode == RPCMode.All || mode == RPCMode.AllBuffered) RunHere(name, args);
		}

		public void RPC(string name, NetworkPlayer target, params object[] args)
		{
			if (target == Network.player) RunHere(name, args);
		}

		/// <summary>Runs the [RPC] method of that name on this object's behaviours.</summary>
		void RunHere(string name, object[] args)
		{
			foreach (Component c in gameObject.components.ToArray())
			{
				if (!(c is MonoBehaviour)) continue;
				for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				{
					MethodInfo m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
					if (m == null || !m.IsDefined(typeof(RPC), false)) continue;
					Engine.Invoke(c, m, args);
					break;
				}
			}
		}
	}
}
