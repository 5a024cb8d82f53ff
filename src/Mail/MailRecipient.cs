/*
 * Holds one mail recipient as a display name, an email address and a recipient type, set through
 * constructors or plain properties.
 */
using System;

namespace NETCommon.Mail
{
    public class MailRecipient
    {
        #region Variable
        string displayName;
        string emailAddress;
        /// <summary>
        /// Defaults to To for every constructor that takes no type argument.
        /// </summary>
        RecipientType type = RecipientType.To;
        #endregion

        #region Constructor
        /// <summary>
        /// Leaves the display name and address null until the properties are set.
        /// </summary>
        public MailRecipient()
        { }

        public MailRecipient(string emailAddress)
        {
            this.emailAddress = emailAddress;
            // With no name given, the address doubles as the display name.
            this.displayName = emailAddress;
        }

        public MailRecipient(string displayName, string emailAddress)
        {
            this.emailAddress = emailAddress;
            this.displayName = displayName;
        }

        public MailRecipient(string displayName, string emailAddress, RecipientType type)
        {
            this.displayName = displayName;
            this.type = type;
            this.emailAddress = emailAddress;
        }

        /// <summary>
        /// Chains to the address-only constructor, so the display name also equals the address
        /// before the type is applied.
        /// </summary>
        public MailRecipient(string emailAddress, RecipientType type) : this(emailAddress)
        {
            this.type = type;
        }
        #endregion

        #region Properties
        public RecipientType Type
        {
            get { return type; }
            set { type = value; }
        }

        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }
        

        /// <summary>
        /// No format check is made; any string, including null, is stored as given.
        /// </summary>
        public string EmailAddress
        {
            get { return emailAddress; }
            set { emailAddress = value; }
        }      
        #endregion
    }
}
