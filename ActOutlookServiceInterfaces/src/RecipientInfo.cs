/*
 * Pairs an e-mail address with a display name and compares instances by value.
 */
namespace Act.Outlook.Service.Interfaces
{
	public class RecipientInfo
	{
		private string email;
		private string name;

		public RecipientInfo()
		{
		}

		public RecipientInfo(string Email, string Name)
		{
			email = Email;
			name = Name;
		}

		public string EmailAddress
		{
			get { return email; }
			set { email = value; }
		}

		public string DisplayName
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// Equal only when the other object is a RecipientInfo with the same address and name;
		/// string == is ordinal, and a null field matches only null.
		/// </summary>
		public override bool Equals(object obj)
		{
			RecipientInfo recInfo = obj as RecipientInfo;

			if (recInfo != null && recInfo.email == email && recInfo.name == name)
			{
				return true;
			}
			return false;
		}

		public override int GetHashCode()
		{
			// XORs the two string hashes, using 0 for null, so values that are Equal always hash
			// alike.
			return (email == null ? 0 : email.GetHashCode()) ^ (name == null ? 0 : name.GetHashCode());
		}
	}
}
