/*
 * Width and height pair, -1 when unset; ToString truncates, so 12.7 by 5.2 gives "12*5".
 */
#region


#endregion

namespace TalreLia.utils;

public class Size {
	public Size() {
	}

	public Size(double width, double height) {
		Width = width;
		Height = height;
	}

	public double Height { get; } = -1;

	public double Width { get; } = -1;

	public override string ToString() {
		return ((int)Width) + "*" + ((int)Height);
	}
}
