/*
 * Holds one player's score, rank, name and last update value.
 */
using UnityEngine;

public class ScoreInfo
{
	public int score;
	public NetworkPlayer player;
	public int lastUpdate;
	public int rank;
	public string playerName = string.Empty;
}
