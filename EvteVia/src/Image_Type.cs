namespace EvteVia
{
	/// <summary>
	/// States of a button drawn from an AlririoImageList: the normal, hover and pressed images, in
	/// this order in the strip.
	/// </summary>
	public enum Image_Type
	{
		S_OUT, S_OVER, S_DOWN
	}
}
