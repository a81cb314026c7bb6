/*
 * Three mouth moods, happy, angry and sad, numbered from zero.
 */
using UnityEngine;

public enum MouthAnimation {
	eHappy,
	eAngry,
	eSad,
}
