/*
 * Names the four wheel positions of a car.
 */
using UnityEngine;

public enum WheelType 
{
	FrontLeft, FrontRight, BackLeft, BackRight
}
