/*
 * Enumerates four document kinds, with PrivacyPolicy_CN listed apart from PrivacyPolicy.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Microsoft.AppCenter.Crashes;

namespace TelbeLia.Utils
{
    public enum PolicyType
    {
        PrivacyPolicy,
        OpenSourceLicense,
        PrivacyPolicy_CN,
        UserAgreement
    }
}
