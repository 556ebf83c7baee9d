/*
 * Serializable per-car data: credit price plus speed, acceleration and boost star ratings, each
 * rating defaulting to 3.
 */
using UnityEngine;

[System.Serializable]
public class CarInfo {
	public int creditsCost;
	public int speedStars=3;
	public int accelStars=3;
	public int boostStars=3;
}
