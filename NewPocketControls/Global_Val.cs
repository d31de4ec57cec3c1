namespace NewPocketControls
{
	/// <summary>
	/// The outer limits of a chart, set by FastChart.SetMinMax and SetMax_X. ChartAxisGrid clamps
	/// every zoom or scroll to them. A value type, because FastChart writes the fields of its
	/// _global_val without creating it first.
	/// </summary>
	public struct Global_Val
	{
		public double _global_minimum_X;
		public double _global_maximum_X;
		public double _global_minimum_Y;
		public double _global_maximum_Y;
	}
}
