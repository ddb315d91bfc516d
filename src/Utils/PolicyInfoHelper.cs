using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;

namespace TelbeLia.Utils
{
    public class PolicyInfoHelper
    {
        /// <summary>
        /// Intent extra key that callers must use when putting the policy type.
        /// </summary>
        public const string PolicyTypeStr = "policyType";

        public static PolicyInfo GetPolicyInfo(Activity activity)
        {
            var policyType = (PolicyType)activity.Intent.GetIntExtra(PolicyInfoHelper.PolicyTypeStr, 0);
            PolicyInfo policyInfo = null;
            switch (policyType)
            {
                case PolicyType.PrivacyPolicy:
                    policyInfo = new PolicyInfo()
                    {
                        Title = activity.GetString(Resource.String.privacy_policy),
                        Content = activity.GetString(Resource.String.privacy_policy_content)
                    };
                    break;
                case PolicyType.OpenSourceLicense:
                    policyInfo = new PolicyInfo()
                    {
                        Title = activity.GetString(Resource.String.open_source_license),
                        Content = activity.GetString(Resource.String.open_source_license_content)
                    };
                    break;
                // Shares the privacy policy title but loads bundled HTML instead of string text.
                case PolicyType.PrivacyPolicy_CN:
                    policyInfo = new PolicyInfo()
                    {
                        Title = activity.GetString(Resource.String.privacy_policy),
                        Content = "file:///android_asset/protocols/CN/PrivacyPolicy.html"
                    };
                    break;
                case PolicyType.UserAgreement:
                    policyInfo = new PolicyInfo()
                    {
                        Title = activity.GetString(Resource.String.user_agreement),
                        Content = "file:///android_asset/protocols/CN/UserAgreement.html"
                    };
                    break;
            }

            return policyInfo;
        }
    }

    /// <summary>
    /// Content holds either text or an asset URL, depending on the policy type.
    /// </summary>
    public class PolicyInfo
    {
        public string Title { get; set; }
        public string Content { get; set; }

    }
}
