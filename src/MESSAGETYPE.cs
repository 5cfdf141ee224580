/// <summary>
/// Kind of the message popup (the 4th argument of PopupManager.ShowMessage): a text with an ok button.
/// </summary>
public enum MESSAGETYPE {
	Ok = 0
}
