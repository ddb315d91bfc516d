/*
 * Serializable holder for a user name and password, exposed as plain properties over private
 * fields.
 */
using System;

namespace TelbeLia.Model
{
	[Serializable]
	public class WindowsAuthenticationUserInfo
	{
		private string _userName;
		private string _password;

		public string UserName
		{
			get { return _userName; }
			set { _userName = value; }
		}

		public string PassWord
		{
			get { return _password; }
			set { _password = value; }
		}
	}
}
