/*
 * Error comes first, so a default zero value reads as Error.
 */
using UnityEngine;

public enum Sex {
	Error,
	Boy,
	Girl,
}
