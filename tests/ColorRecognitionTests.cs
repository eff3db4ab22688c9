/*
 * Checks that the color particles database, loaded from Resources, maps strong RGB pixels to their
 * color ids, including a red with some blue that still counts as red, and finds no color for a
 * dark red or a light grey.
 */
using UnityEngine;
using Xunit;

public class ColorRecognitionTests : Session
{
	/// <summary>
	/// Alpha is fixed at 255; a null from the database becomes a null id, so tests can assert that
	/// no color matched.
	/// </summary>
	static string Recognize(ColorParticlesDatabase database, byte r, byte g, byte b)
	{
		RecognizableColor found = database.GetRecognizableColor(new Color32(r, g, b, 255));
		return found == null ? null : found.ColorId;
	}

	[Fact]
	public void PixelsMapToTheirRangeWithWrapAroundAndBlackOrGreyMatchNothing()
	{
		var database = Resources.Load<ColorParticlesDatabase>("Databases/ColorParticlesDatabase");

		Assert.Equal("red", Recognize(database, 255, 0, 0));
		Assert.Equal("red", Recognize(database, 255, 0, 42));
		Assert.Equal("blue", Recognize(database, 0, 0, 255));
		Assert.Equal("green", Recognize(database, 20, 200, 20));
		Assert.Null(Recognize(database, 30, 0, 0));
		Assert.Null(Recognize(database, 200, 190, 190));
	}
}
