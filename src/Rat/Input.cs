/*
 * Turns the platform's touch and pad polling into per-frame snapshots. Each Update reads the
 * device and copies its state into public fields, which the game reads until the next Update.
 * TouchState keeps only the first touch point, and InputState just holds stick values and button
 * masks.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core.Input;

namespace Rat
{
	public class TouchState
	{
		public TouchData LastData = new TouchData();
		
		public void Update()
		{
			List<TouchData> touchData = Touch.GetData(0);
			// With no touch, only Status becomes None; X and Y keep the last position, so check
			// Status first.
			if (touchData.Count > 0)
			{
				LastData.Status = touchData[0].Status;
				LastData.X = touchData[0].X;
				LastData.Y = touchData[0].Y;
			}
			else
			{
				LastData.Status = TouchStatus.None;
			}
		}
	}
	
	/// <summary>
	/// Reads the platform pad once a frame: Scan holds the buttons held this frame, Trig those
	/// pressed this frame.
	/// </summary>
	public class InputGamePad
	{
		int port;
		public InputGamePadState Trig;
		public InputGamePadState Scan;
		public float AnalogLeftX;
		public float AnalogLeftY;
		public float AnalogRightX;
		public float AnalogRightY;
		
		public void Init(int port)
		{
			// Update reads this port, so without Init it polls the default port 0.
			this.port = port;
		}
		
		public void Update()
		{
			GamePadData data = GamePad.GetData(port);
			Scan = (InputGamePadState)data.Buttons;
			Trig = (InputGamePadState)data.ButtonsDown;
			AnalogLeftX = data.AnalogLeftX;
			AnalogLeftY = data.AnalogLeftY;
			AnalogRightX = data.AnalogRightX;
			AnalogRightY = data.AnalogRightY;
		}
		
		public void Term()
		{
		}
	}
	
	public class InputState
	{
		float analogLeftX;
		public float AnalogLeftX { get { return analogLeftX; } set { analogLeftX = value; } }
		float analogLeftY;
		public float AnalogLeftY { get { return analogLeftY; } set { analogLeftY = value; } }
		float analogRightX;
		public float AnalogRightX { get { return analogRightX; } set { analogRightX = value; } }
		float analogRightY;
		public float AnalogRightY { get { return analogRightY; } set { analogRightY = value; } }
		
		InputGamePadState trig;
		public InputGamePadState Trig { get { return trig; } set { trig = value; } }
		InputGamePadState scan;
		public InputGamePadState Scan { get { return scan; } set { scan = value; } }
	}
}
