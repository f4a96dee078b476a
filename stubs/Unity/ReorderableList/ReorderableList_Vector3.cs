// Stand-in for ReorderableList: ReorderableList_Vector3, a serializable list of points.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.FastLineRenderer
{
	[Serializable]
	public class ReorderableList_Vector3
	{
		public List<Vector3> List = new List<Vector3>();
	}
}
