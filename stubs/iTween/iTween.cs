// Stand-in for iTween: Hash builds the argument table; MoveTo moves at once (no easing over time)
// and then sends the onComplete message to onCompleteTarget, or to the moved object.
using System;
using System.Collections;
using UnityEngine;

public static class iTween
{
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(StringComparer.OrdinalIgnoreCase);
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		bool isLocal = args.ContainsKey("isLocal") && (bool)args["isLocal"];
		Vector3 pos = isLocal ? target.transform.localPosition : target.transform.position;
		if (args.ContainsKey("x")) pos.x = Convert.ToSingle(args["x"]);
		if (args.ContainsKey("y")) pos.y = Convert.ToSingle(args["y"]);
		if (args.ContainsKey("z")) pos.z = Convert.ToSingle(args["z"]);
		if (isLocal) target.transform.localPosition = pos;
		else target.transform.position = pos;

		if (args.ContainsKey("onComplete"))
		{
			GameObject receiver = args["onCompleteTarget"] as GameObject ?? target;
			receiver.SendMessage((string)args["onComplete"]);
		}
	}
}
