/*
 * Lists the saved sites by name so the user can switch between them, highlighting the one marked
 * IsLastVisit. Rows are recycled, so every binding sets either the highlighted or the plain
 * background.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;

using Android.Graphics;

namespace TelbeLia
{
    class SwitchDomainAdapter : BaseAdapter<DomainListModel>
    {
        List<DomainListModel> _item;
        Context _context;

        public SwitchDomainAdapter(Context context, List<DomainListModel> item)
        {
            _item = item;
            _context = context;
        }

        public override DomainListModel this[int position]
        {
            get { return _item[position]; }
        }

        public override int Count
        {
            get { return _item.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var currentView = convertView;
            if (currentView == null)
            {
                // Inflated without attaching, since the list view adds the row itself.
                currentView = LayoutInflater.From(_context).Inflate(Resource.Layout.switchdomain_menulayout, null, false);
            }

            var layout = currentView.FindViewById<LinearLayout>(Resource.Id.switchdomain_menu_background);
            // IsLastVisit rows get a fixed light background colour.
            if (_item[position].IsLastVisit)
            {
                layout.SetBackgroundColor(new Color(197, 222, 243));
            }
            else
            {
                // Clearing the background matters because a recycled row may still carry another
                // item's highlight.
                layout.Background = null;
            }


            var menutext = currentView.FindViewById<TextView>(Resource.Id.switchdomain_menu_txt);

            menutext.Text = _item[position].Name;

            return currentView;
        }
    }
}
