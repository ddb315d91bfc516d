/*
 * Launcher screen. It starts App Center analytics and crash reporting, loads the language config,
 * and under the CN configuration makes the user accept the privacy policy before going on. Startup
 * then opens the main screen if a non-empty saved site list exists, and settings otherwise.
 * Acceptance is stored as the "hasRead" flag in the "privacyPolicy" preferences, so the dialog
 * appears only until the user agrees once. In the consent text, the titles of the user agreement
 * and the CN privacy policy become links that open them in PolicyWebViewActivity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using TelbeLia.Utils;
using Java.Lang;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace TelbeLia
{
    [Activity(Theme = "@style/MyTheme.Splash", MainLauncher = true)]
    public class SplashActivity : AppCompatActivity
    {
        /// <summary>
        /// Set only by ShouldShowPrivacyProlicyDialog on the CN path; the agree handler uses it to
        /// save the flag.
        /// </summary>
        ISharedPreferencesEditor _sharedPreferencesEditor;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            AppCenter.Start("<APP_CENTER_SECRET>", typeof(Analytics), typeof(Crashes));
            
            // Must run before ShouldShowPrivacyProlicyDialog, which reads ConfigHelper.Config.
            ConfigHelper.InitConfig(BaseContext);

            if (ShouldShowPrivacyProlicyDialog())
            {
                ShowPrivacyPolicyConsentDialog();
            }
            else
            {
                Startup();
            }
        }
        protected override void OnResume()
        {
            base.OnResume();
        }

        bool ShouldShowPrivacyProlicyDialog()
        {
            // Configurations other than CN skip the consent dialog entirely.
            if (ConfigHelper.Config.Language != Language.CN)
            {
                return false;
            }

            var sharedPrerferences = GetSharedPreferences("privacyPolicy", FileCreationMode.Private);
            bool hasRead = sharedPrerferences.GetBoolean("hasRead", false);
            // The editor is kept so the flag can be written later, when the user agrees.
            _sharedPreferencesEditor = sharedPrerferences.Edit();

            return !hasRead;
        }

        void Startup()
        {
            Intent intent;

            FileHelper fileHelper = new FileHelper(this.BaseContext, FileHelper.FILENAME);

            if (fileHelper.IsDomainFileExist())
            {
                var list = fileHelper.ReadDomainsXml();

                // An existing but empty list counts as having no sites, so it also leads to
                // settings.
                if (list.Count != 0)
                {
                    intent = new Intent(this, typeof(MainActivity));
                }
                else
                {
                    intent = new Intent(this, typeof(SettingsActivity));
                }

            }
            else
            {
                intent = new Intent(this, typeof(SettingsActivity));
            }

            this.StartActivity(intent);
            // Finishing removes the splash from the back stack, so Back on the next screen does
            // not return here.
            this.Finish();
        }

        private void ShowPrivacyPolicyConsentDialog()
        {
            var builder = new Android.App.AlertDialog.Builder(this, Resource.Style.Theme_AppCompat_Light_Dialog_MinWidth);

            var layout = LayoutInflater.From(this).Inflate(Resource.Layout.privacypolicyconsent, null);
            var head = layout.FindViewById<TextView>(Resource.Id.customDialogTitleTxtView);
            head.SetText(GetString(Resource.String.policy_consent_head), TextView.BufferType.Normal);
            TextView txtViewContent = layout.FindViewById<TextView>(Resource.Id.customDialogContentTxtView);
            // LinkMovementMethod is what lets the clickable spans receive taps.
            txtViewContent.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
            txtViewContent.SetText(GetPrivacyPolicyConsentContent(), TextView.BufferType.Spannable);
     
            builder.SetView(layout);

            Android.App.AlertDialog dialog = builder.Create();

            var btnAgree = layout.FindViewById<Button>(Resource.Id.customerDialog_PositiveButton);
            btnAgree.SetText(GetString(Resource.String.policy_consent_agree), TextView.BufferType.Normal);
            // Startup only starts an activity and finishes this one, so the flag is still
            // committed after it runs.
            btnAgree.Click += (sender, e) =>
            {
                dialog.Dismiss();
                Startup();
                if (_sharedPreferencesEditor != null)
                {
                    _sharedPreferencesEditor.PutBoolean("hasRead", true);
                    _sharedPreferencesEditor.Commit();
                }
            };

            var btnDisagree = layout.FindViewById<Button>(Resource.Id.customerDialog_NegittiveButton);
            btnDisagree.SetText(GetString(Resource.String.policy_consent_disagree), TextView.BufferType.Normal);
            btnDisagree.Click += (sender, e) =>
            {
                // Declining closes the splash without starting anything or saving the flag, so the
                // dialog appears again on the next launch.
                Finish();
            };

            // Not cancelable: Back and taps outside cannot dismiss it, so the user has to pick a
            // button.
            dialog.SetCancelable(false);
            dialog.Show();
        }

        SpannableString GetPrivacyPolicyConsentContent()
        {
            var privacyPolicyConsentContent = GetString(Resource.String.policy_consent_content);
            // Titles inside the consent text are wrapped in these corner brackets, and the
            // brackets become part of the link.
            var userAgreementContentFormat = "《{0}》";
            var userAgreementWithHead = string.Format(userAgreementContentFormat, GetString(Resource.String.menu_user_agreement));
            var privacyPolicyWithHead = string.Format(userAgreementContentFormat, GetString(Resource.String.menu_privacy_policy));

            // Both bracketed titles must occur in policy_consent_content. A missing one gives an
            // index of -1, and SetSpan then throws.
            int userAgreementIndex = privacyPolicyConsentContent.IndexOf(userAgreementWithHead);
            int privacyPolicyIndex = privacyPolicyConsentContent.IndexOf(privacyPolicyWithHead);

            // Example: a 4-character title becomes 6 characters with brackets. Found at index 10,
            // its span covers indices 10 up to 16, with the end excluded.
            int userAgreementEndIndex = userAgreementIndex + userAgreementWithHead.Length;
            int privacyPolicEndIndex = privacyPolicyIndex + privacyPolicyWithHead.Length;

            var spanPrivacyPolicyConsentContent = new Android.Text.SpannableString(privacyPolicyConsentContent);
            // With ExclusiveExclusive, text inserted right at either end of a span does not join
            // the link.
            spanPrivacyPolicyConsentContent.SetSpan(new PrivacyClickableSpan(this, PolicyType.UserAgreement), userAgreementIndex, userAgreementEndIndex, SpanTypes.ExclusiveExclusive);
            spanPrivacyPolicyConsentContent.SetSpan(new PrivacyClickableSpan(this, PolicyType.PrivacyPolicy_CN), privacyPolicyIndex, privacyPolicEndIndex, SpanTypes.ExclusiveExclusive);

            return spanPrivacyPolicyConsentContent;
        }
    }

    class PrivacyClickableSpan : Android.Text.Style.ClickableSpan
    {
        private PolicyType _privacyType;
        private Activity _activity;

        public PrivacyClickableSpan(Activity activity, PolicyType privacyType)
        {
            _activity = activity;
            _privacyType = privacyType;
        }

        public override void UpdateDrawState(TextPaint ds)
        {
            base.UpdateDrawState(ds);
            // Base styling applies the link look first, and then the colour is overridden to blue.
            ds.Color = Android.Graphics.Color.Blue;
        }

        public override void OnClick(Android.Views.View widget)
        {
            // Every span opens the web view activity and passes its type as an int extra.
            var intent = new Intent(_activity, typeof(PolicyWebViewActivity));
            intent.PutExtra(PolicyInfoHelper.PolicyTypeStr, (int)_privacyType);
            _activity.StartActivity(intent);
        }
    }
}
