namespace GartaLio
{
	/// <summary>
	/// One rumble: the intensity is held until time reaches delay, then falls by decay per second;
	/// the motor stops (active false) once it is spent.
	/// </summary>
	[System.Serializable]
	public class CVibration
	{
		public float intensity;
		public float decay;
		public float delay;
		public float time;
		public bool active;

		public CVibration Copy()
		{
			return (CVibration)MemberwiseClone();
		}
	}
}
