// Stand-in for the in-game scenes: the spawn points and, on the straight road ahead of them along
// +z, the checkpoints, coins and gates; the respawn triggers beside the road and under the level;
// and the level prefab with the ground, the ramp, the wall and the scenery.
using UnityEngine;

namespace StandInPlayer
{
	static class Road
	{
		public const int Coins = 35;
		public static readonly float[] CheckpointZ = { 80, 160, 240, 320, 400 };
		public const float RampStartZ = 500, RampLength = 42, RampAngle = 17, WallZ = 900;

		public static void Build()
		{
			foreach (float x in new[] { -4f, 0f, 4f })
				Levels.Obj("Spawnpoint", new Vector3(x, 0.6f, 0), null).tag = "Spawnpoint";

			foreach (float z in CheckpointZ)
			{
				GameObject cp = Levels.Obj("Checkpoint", new Vector3(0, 3, z), null);
				cp.tag = "Checkpoint";
				Levels.Box(cp, new Vector3(20, 6, 1), true);
				Levels.Rend(cp, 1);
				cp.AddComponent<NetworkView>();
				Levels.Sound(cp, "checkpoint", 0.5f);
				cp.AddComponent<Checkpoint>();
			}

			for (int i = 0; i < Coins; i++)
			{
				GameObject coin = Levels.Obj("Coin", new Vector3(0, 1.5f, 20 + 10 * i), null);
				coin.tag = "PickupEvent";
				Levels.Box(coin, new Vector3(14, 3, 1), true);
				coin.AddComponent<NetworkView>();
				Levels.Sound(coin, "coin", 0.3f);
				Levels.Rend(Levels.Obj("Coin model", coin.transform.position, coin.transform), 1);
				coin.AddComponent<PickupEvent>();
			}

			Gate("GATE_GAP_BRIDGE", false, 120);
			Gate("GATE_LOOPING_SMALL", true, 140);
			Gate("GATE_GAP_TUNNEL", false, 220);
			Gate("GATE_LOOPING_BIG", true, 260);
			Gate("GATE_GAP_CANYON", false, 300);

			GameObject respawn = Levels.Obj("RespawnTrigger", new Vector3(40, 2, 60), null);
			Levels.Box(respawn, new Vector3(40, 4, 120), true);
			respawn.AddComponent<RespawnTrigger>();

			// Under the whole level, wider than the ground: a car that leaves the ground's edge is
			// spawned back.
			GameObject below = Levels.Obj("RespawnTrigger", new Vector3(0, -30, 650), null);
			Levels.Box(below, new Vector3(1200, 20, 2700), true);
			below.AddComponent<RespawnTrigger>();
		}

		static void Gate(string messageKey, bool looping, float z)
		{
			GameObject gate = Levels.Obj(looping ? "Looping gate" : "Gap gate", new Vector3(0, 3, z), null);
			gate.tag = looping ? "Loopings" : "Gaps";
			Levels.Box(gate, new Vector3(20, 6, 1), true);
			gate.AddComponent<NetworkView>();
			foreach (float x in new[] { -10f, 10f }) Levels.Rend(Levels.Obj("Gate post", new Vector3(x, 3, z), gate.transform), 1);
			ScoreColliderScript s = gate.AddComponent<ScoreColliderScript>();
			s.isLooping = looping;
			s.message = messageKey;
		}

		/// <summary>The ground, the ramp (17 degrees up to 12 units high), the wall across the road,
		/// billboards, clouds and a rotator.</summary>
		public static GameObject LevelPrefab(string name)
		{
			GameObject level = new GameObject(name);
			Transform t = level.transform;
			Levels.Box(Levels.Obj("Ground", new Vector3(0, -5, 650), t), new Vector3(400, 10, 1700), false);

			// The ramp bends up in steps to its full angle, so that a fast car's wheels follow it.
			Vector3 start = new Vector3(0, 0, RampStartZ);
			float[] angles = { 4, 8, 12, RampAngle };
			float[] lengths = { 6, 6, 6, RampLength };
			for (int i = 0; i < angles.Length; i++)
			{
				GameObject ramp = Levels.Obj("Ramp", Vector3.zero, t);
				ramp.transform.rotation = Quaternion.Euler(-angles[i], 0, 0);
				Vector3 up = ramp.transform.up, along = ramp.transform.forward;
				ramp.transform.position = start + along * (lengths[i] / 2) - up * 0.5f;
				Levels.Box(ramp, new Vector3(14, 1, lengths[i] + 0.2f), false);
				Levels.Rend(ramp, 1);
				start += along * lengths[i];
			}

			GameObject wall = Levels.Obj("Wall", new Vector3(0, 5, WallZ), t);
			Levels.Box(wall, new Vector3(60, 10, 2), false);
			Levels.Rend(wall, 1);

			foreach (float x in new[] { -25f, 25f })
			{
				GameObject board = Levels.Obj("Billboard", new Vector3(x, 6, 60), t);
				Levels.Rend(board, 2);
				board.AddComponent<BillBoard>().textures = new Texture[] { Levels.Tex("billboard 1", 256, 128), Levels.Tex("billboard 2", 256, 128), Levels.Tex("billboard 3", 256, 128) };
			}
			GameObject clouds = Levels.Obj("Clouds", new Vector3(0, 120, 600), t);
			Levels.Rend(clouds, 1);
			clouds.AddComponent<Clouds>();
			GameObject rotator = Levels.Obj("Rotator", new Vector3(-40, 0, 150), t);
			rotator.AddComponent<Rotator>().speed = 30f;
			Levels.Rend(Levels.Obj("Windmill blades", new Vector3(-40, 8, 150), rotator.transform), 1);
			return level;
		}
	}
}
