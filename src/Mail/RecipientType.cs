namespace NETCommon.Mail
{
	/// <summary>
	/// The kind of a mail recipient.
	/// </summary>
	public enum RecipientType
	{
		/// <summary>
		/// A direct recipient, the default.
		/// </summary>
		To,
		/// <summary>
		/// A carbon copy recipient.
		/// </summary>
		Cc,
		/// <summary>
		/// A blind carbon copy recipient.
		/// </summary>
		Bcc
	}
}
