// Stand-in for the page-curl book (MegaBook, MegaModifyObject): the page the book rests on and
// the turn of the leaf; no mesh is bent. It prints the page when it changes.
using System;

namespace UnityEngine
{
	public class MegaBook : MonoBehaviour
	{
		private int restingPage = 1;
		public float turn;

		public int page
		{
			get { return this.restingPage; }
			set
			{
				if (this.restingPage != value)
				{
					this.restingPage = value;
					Console.WriteLine("[book] page " + value);
				}
			}
		}
	}

	public class MegaModifyObject : MonoBehaviour
	{
	}
}
