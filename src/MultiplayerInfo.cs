/*
 * Holds per-player network data and orders players by score. Clone copies every field except
 * tmpCounter.
 */
using UnityEngine;
using System.Collections;

public class PlayerInfo {
	public NetworkPlayer networkPlayer;
	public string name;
	public Transform transform;
	public int score;
	public int rank;
	public bool isLocal ;
	
	public int tmpCounter;
	
	public PlayerInfo Clone() {
		PlayerInfo tmp = new PlayerInfo();
		tmp.networkPlayer = networkPlayer;
		tmp.name = name;
		tmp.transform = transform;
		tmp.score = score;
		tmp.rank = rank;
		tmp.isLocal = isLocal;
		return tmp;
	}
}

public class PlayerInfoListSorter : IComparer {
	public int Compare(System.Object x, System.Object y) {
		int returnval = 0;
		
		int xScore = (x as PlayerInfo).score;
		int yScore = (y as PlayerInfo).score;
		// Higher scores sort first: x at 30 and y at 50 give 20, placing y before x. Ties fall
		// back to a case-insensitive name order.
		returnval = yScore - xScore;
		if (returnval == 0) { returnval = string.Compare((x as PlayerInfo).name, (y as PlayerInfo).name, true); }

		return returnval;
    }
}
