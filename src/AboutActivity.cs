/*
 * Shows the About screen as a list of policy entries that depends on the configured language, and
 * opens the chosen policy in another activity. OnCreate builds the list from GetMenuList. The
 * click handler maps the tapped position back to a PolicyType, GetPolicyAcitivityType picks the
 * text or web-view activity for it, and the type is sent as an int extra under
 * PolicyInfoHelper.PolicyTypeStr. The position mapping in the handler must stay in step with the
 * order GetMenuList produces. ConfigHelper.InitConfig must have run before this screen opens,
 * because both the list and the mapping read ConfigHelper.Config.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using TelbeLia.Utils;
using System.Collections.Generic;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace TelbeLia
{
    [Activity(Label = "About")]
    public class AboutActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.about);

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            // The toolbar has to be set as the support action bar before SupportActionBar is used.
            // The title comes from the menu_policy string, not from the activity label.
            SupportActionBar.Title = GetString(Resource.String.menu_policy);

            // The up arrow raises the Home item, which OnOptionsItemSelected answers by finishing
            // this activity.
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            var listMenu = GetMenuList();
            var adapter = new ArrayAdapter<string>(this, Resource.Layout.menu_layout, listMenu);
            var menuList = FindViewById<ListView>(Resource.Id.menuList);

            // Without a menuList view the screen shows no entries, and no click handler is
            // attached.
            if (menuList != null)
            {
                menuList.Adapter = adapter;

                menuList.ItemClick += (sender, e) =>
                {
                    PolicyType policyType;
                    // Positions follow GetMenuList. Under CN, 0 is the privacy policy, 1 the user
                    // agreement and 2 the licence. Otherwise, 0 is the privacy policy and 1 the
                    // licence, so position 1 means the user agreement only under CN.
                    if (e.Position == 0)
                    {
                        if (ConfigHelper.Config.Language == Language.CN)
                        {
                            policyType = PolicyType.PrivacyPolicy_CN;
                        }
                        else
                        {
                            policyType = PolicyType.PrivacyPolicy;
                        }
                    }
                    else if (e.Position == 1)
                    {
                        if (ConfigHelper.Config.Language == Language.CN)
                        {
                            policyType = PolicyType.UserAgreement;
                        }
                        else
                        {
                            policyType = PolicyType.OpenSourceLicense;
                        }
                    }
                    else
                    {
                        policyType = PolicyType.OpenSourceLicense;
                    }

                    var intent = new Intent(this, GetPolicyAcitivityType(policyType));
                    // The enum travels as an int, and the receiving activity turns it back through
                    // PolicyInfoHelper.
                    intent.PutExtra(PolicyInfoHelper.PolicyTypeStr, (int)policyType);
                    StartActivity(intent);
                };
            }
        }

        /// <summary>
        /// The plain privacy policy opens as text. The CN privacy policy, user agreement, licence
        /// and any other type open in the web view, as their content is an address.
        /// </summary>
        System.Type GetPolicyAcitivityType(PolicyType policyType)
        {
            switch (policyType)
            {
                case PolicyType.PrivacyPolicy:
                    return typeof(PolicyTextViewActivity);
                case PolicyType.PrivacyPolicy_CN:
                case PolicyType.OpenSourceLicense:
                case PolicyType.UserAgreement:
                    return typeof(PolicyWebViewActivity);
                default:
                    return typeof(PolicyWebViewActivity);
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home is the up arrow enabled in OnCreate.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        List<string> GetMenuList()
        {
            // The CN list has three entries with the user agreement second. The other list leaves
            // it out, which moves the licence up to position 1.
            if (ConfigHelper.Config.Language == Language.CN)
            {
                var menuList = new List<string>();
                menuList.Add(GetString(Resource.String.menu_privacy_policy));
                menuList.Add(GetString(Resource.String.menu_user_agreement));
                menuList.Add(GetString(Resource.String.menu_open_source_licence));

                return menuList;
            }

            var menuNoUserAgreementList = new List<string>();
            menuNoUserAgreementList.Add(GetString(Resource.String.menu_privacy_policy));
            menuNoUserAgreementList.Add(GetString(Resource.String.menu_open_source_licence));

            return menuNoUserAgreementList;
        }
    }
}
