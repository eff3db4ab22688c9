// Stand-in for the NativeToolkit plugin (native gallery, e-mail): SaveImage writes the encoded image
// into Application.persistentDataPath and raises OnImageSaved with its path; PickImage hands over the
// image the player names in PickedImagePath (a copy in the data folder, which the caller may delete);
// SendEmail logs what would be sent.
using System;
using System.IO;
using UnityEngine;

public static class NativeToolkit
{
	// Set by the player (`pick IMAGE`): the gallery image the user chooses; null means the user cancels.
	public static string PickedImagePath;

	public static event Action<string> OnImageSaved;
	public static event Action<Texture2D, string> OnImagePicked;

	public static string SaveImage(Texture2D texture, string fileName, string fileExtension = "jpeg")
	{
		bool png = fileExtension.ToLowerInvariant() == "png";
		string path = Path.Combine(Application.persistentDataPath, fileName + "." + fileExtension);
		File.WriteAllBytes(path, png ? texture.EncodeToPNG() : texture.EncodeToJPG());
		Debug.Log("NativeToolkit: image saved to " + path);
		OnImageSaved?.Invoke(path);
		return path;
	}

	public static void PickImage()
	{
		if (string.IsNullOrEmpty(PickedImagePath))
		{
			Debug.Log("NativeToolkit: no image picked");
			return;
		}
		string copy = Path.Combine(Application.persistentDataPath, "picked_" + Path.GetFileName(PickedImagePath));
		File.Copy(PickedImagePath, copy, true);
		var texture = new Texture2D(2, 2);
		texture.LoadImage(File.ReadAllBytes(copy));
		texture.name = Path.GetFileNameWithoutExtension(copy);
		OnImagePicked?.Invoke(texture, copy);
	}

	public static void SendEmail(string subject, string body, string pathToImageAttachment = "", string to = "", string cc = "", string bcc = "")
	{
		Debug.Log(string.Format("NativeToolkit: e-mail subject=\"{0}\" body=\"{1}\" attachment=\"{2}\" to=\"{3}\" cc=\"{4}\" bcc=\"{5}\"", subject, body, pathToImageAttachment, to, cc, bcc));
	}
}
