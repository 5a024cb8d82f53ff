/*
 * Grants a named account right or privilege to an account through the LSA policy API. SetRight
 * resolves the account name to a SID with LookupAccountName, opens the policy with every access
 * bit, adds the right with LsaAddAccountRights and closes the handle. Each step runs only if the
 * one before it succeeded. The first failure sets errorMessage and its Win32 code is returned,
 * while success returns 0 with an empty message. The unmanaged buffers for the SID and for the
 * right's string are allocated and freed within the call.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace NETCommon
{
	/// <summary>
	/// The LSA Utility class.
	/// </summary>
	public class LSAUtility
	{
		[DllImport("advapi32.dll")]
		private static extern int LsaOpenPolicy(ref LSA_UNICODE_STRING SystemName, ref LSA_OBJECT_ATTRIBUTES ObjectAttributes, int DesiredAccess, out IntPtr PolicyHandle);
		[DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern bool LookupAccountName(string lpSystemName, string lpAccountName, IntPtr psid, ref int cbsid, System.Text.StringBuilder domainName, ref int cbdomainLength, ref int use);
		[DllImport("advapi32.dll", SetLastError = true)]
		private static extern int LsaAddAccountRights(IntPtr PolicyHandle, IntPtr AccountSid, LSA_UNICODE_STRING[] UserRights, int CountOfRights);
		[DllImport("advapi32.dll")]
		private static extern bool IsValidSid(IntPtr pSid);
		[DllImport("advapi32")]
		public static extern void FreeSid(IntPtr pSid);
		[DllImport("advapi32.dll")]
		private static extern int LsaClose(IntPtr ObjectHandle);
		[DllImport("advapi32.dll")]
		private static extern int LsaNtStatusToWinError(int status);

		private enum LSA_AccessPolicy : long
		{
			POLICY_VIEW_LOCAL_INFORMATION = 0x00000001L,
			POLICY_VIEW_AUDIT_INFORMATION = 0x00000002L,
			POLICY_GET_PRIVATE_INFORMATION = 0x00000004L,
			POLICY_TRUST_ADMIN = 0x00000008L,
			POLICY_CREATE_ACCOUNT = 0x00000010L,
			POLICY_CREATE_SECRET = 0x00000020L,
			POLICY_CREATE_PRIVILEGE = 0x00000040L,
			POLICY_SET_DEFAULT_QUOTA_LIMITS = 0x00000080L,
			POLICY_SET_AUDIT_REQUIREMENTS = 0x00000100L,
			POLICY_AUDIT_LOG_ADMIN = 0x00000200L,
			POLICY_SERVER_ADMIN = 0x00000400L,
			POLICY_LOOKUP_NAMES = 0x00000800L,
			POLICY_NOTIFICATION = 0x00001000L
		};

		/// <summary>
		/// Sets the specified right.
		/// </summary>
		/// <param name="accountName">Name of the account.</param>
		/// <param name="privilegeName">Name of the privilege.</param>
		/// <param name="errorMessage">The error message.</param>
		/// <returns></returns>
		public static int SetRight(String accountName, String privilegeName, out string errorMessage)
		{
			int use = 0;
			int cbdomainLength = 0;
			int cbsid = 0;
			IntPtr sid = IntPtr.Zero;
			int winErrorCode = 0;
			StringBuilder domainName = null;

			errorMessage = "";
			// The first call passes a zero-size SID buffer and a null StringBuilder so that it
			// fails and writes the needed SID size into cbsid and the domain length into
			// cbdomainLength. The second call then uses buffers of those sizes.
			LookupAccountName(null, accountName, sid, ref cbsid, domainName, ref cbdomainLength, ref use);
			domainName = new StringBuilder(cbdomainLength);
			sid = Marshal.AllocHGlobal(cbsid);
			if (LookupAccountName(null, accountName, sid, ref cbsid, domainName, ref cbdomainLength, ref use) == false)
			{
				// The error is read through Marshal.GetLastWin32Error, because the runtime may
				// change the thread error between the call and a GetLastError call.
				winErrorCode = Marshal.GetLastWin32Error();
				errorMessage = "An error occurred while Looking up the Account Name, Error Code: " + winErrorCode;
			}
			else
			{
				// The thirteen flags are the single bits 0x1 through 0x1000, so their OR is
				// 0x1FFF, which fits the int parameter.
				int POLICY_ALL_ACCESS = (int)(LSA_AccessPolicy.POLICY_VIEW_LOCAL_INFORMATION | LSA_AccessPolicy.POLICY_VIEW_AUDIT_INFORMATION | LSA_AccessPolicy.POLICY_GET_PRIVATE_INFORMATION | LSA_AccessPolicy.POLICY_TRUST_ADMIN | LSA_AccessPolicy.POLICY_CREATE_ACCOUNT | LSA_AccessPolicy.POLICY_CREATE_SECRET | LSA_AccessPolicy.POLICY_CREATE_PRIVILEGE | LSA_AccessPolicy.POLICY_SET_DEFAULT_QUOTA_LIMITS | LSA_AccessPolicy.POLICY_SET_AUDIT_REQUIREMENTS | LSA_AccessPolicy.POLICY_AUDIT_LOG_ADMIN | LSA_AccessPolicy.POLICY_SERVER_ADMIN | LSA_AccessPolicy.POLICY_LOOKUP_NAMES | LSA_AccessPolicy.POLICY_NOTIFICATION);
				IntPtr policyHandle = IntPtr.Zero;
				LSA_UNICODE_STRING systemName = new LSA_UNICODE_STRING();
				LSA_OBJECT_ATTRIBUTES objAttrs = new LSA_OBJECT_ATTRIBUTES();


				// Both structs are left zeroed. LsaOpenPolicy returns an NTSTATUS, which
				// LsaNtStatusToWinError turns into a Win32 code where 0 means success.
				winErrorCode = LsaNtStatusToWinError(LsaOpenPolicy(ref systemName, ref objAttrs, POLICY_ALL_ACCESS, out policyHandle));
				if (winErrorCode != 0)
				{
					errorMessage = "An error occurred while opening the policy, Error Code: " + winErrorCode;
				}
				else
				{
					LSA_UNICODE_STRING[] userRights = new LSA_UNICODE_STRING[1];
					userRights[0] = new LSA_UNICODE_STRING();
					userRights[0].Buffer = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(privilegeName);
					// Length counts bytes without the terminator and MaximumLength counts them
					// with it, so a 10-character name gives 20 and 22.
					userRights[0].Length = (UInt16)(privilegeName.Length * UnicodeEncoding.CharSize);
					userRights[0].MaximumLength = (UInt16)((privilegeName.Length + 1) * UnicodeEncoding.CharSize);
					winErrorCode = LsaNtStatusToWinError(LsaAddAccountRights(policyHandle, sid, userRights, 1));
					if (winErrorCode != 0)
					{
						errorMessage = "An error occurred while adding the account right, Error Code: " + winErrorCode;
					}
					// The string buffer is freed and the policy handle closed whether or not
					// adding the right succeeded.
					System.Runtime.InteropServices.Marshal.FreeHGlobal(userRights[0].Buffer);
					LsaClose(policyHandle);
				}
			}
			// The sid buffer came from AllocHGlobal, so it is released through FreeHGlobal, also
			// when the lookup fails.
			Marshal.FreeHGlobal(sid);
			return winErrorCode;
		}

		/// <summary>
		/// Passed by reference to LsaOpenPolicy. Only its zeroed state is used here, so none of its
		/// fields is ever set.
		/// </summary>
		private struct LSA_OBJECT_ATTRIBUTES
		{
			public int Length;
			public IntPtr RootDirectory;
			public LSA_UNICODE_STRING ObjectName;
			public int Attributes;
			public IntPtr SecurityDescriptor;
			public IntPtr SecurityQualityOfService;
		}

		/// <summary>
		/// The fields keep declaration order, as the native counted Unicode string expects: two
		/// byte counts, then the pointer to the UTF-16 characters.
		/// </summary>
		private struct LSA_UNICODE_STRING
		{
			public UInt16 Length;
			public UInt16 MaximumLength;
			public IntPtr Buffer;
		}
	}
}
