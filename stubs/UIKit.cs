// Stand-in for the 3D UI kit (SpriteText, UIButton, UIButton3D, UIButtonRadio3D, UIPanel): texts
// and panels that print what the player would see (a text when it changes, a panel when it comes
// in or goes out); the host's taps play the buttons' part.
using System;

namespace UnityEngine
{
	public class SpriteText : MonoBehaviour
	{
		private string text = "";

		public string Text
		{
			get { return this.text; }
			set
			{
				if (this.text != value)
				{
					this.text = value;
					Console.WriteLine("[text] " + this.name + ": " + value);
				}
			}
		}
	}

	public class UIButton : MonoBehaviour
	{
	}

	public class UIButton3D : MonoBehaviour
	{
		public enum CONTROL_STATE
		{
			NORMAL,
			OVER,
			ACTIVE,
			DISABLED
		}

		public string Text = "";
		public CONTROL_STATE controlState;

		public void SetControlState(CONTROL_STATE state)
		{
			this.controlState = state;
		}
	}

	public class UIButtonRadio3D : MonoBehaviour
	{
		public string Text = "";
	}

	public class UIPanel : MonoBehaviour
	{
		public void BringIn()
		{
			if (!this.gameObject.activeSelf)
			{
				Console.WriteLine("[panel] " + this.name + " in");
			}
			this.gameObject.SetActive(true);
		}

		public void Dismiss()
		{
			if (this.gameObject.activeSelf)
			{
				Console.WriteLine("[panel] " + this.name + " out");
			}
			this.gameObject.SetActive(false);
		}
	}
}
