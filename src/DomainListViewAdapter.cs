/*
 * Binds the saved site list to rows that show a name, an address, an icon and a selection
 * checkbox. GetView builds each row and hands it to three binders. The icon binder uses the local
 * icon file, downloads from the remote address when that file is missing, or shows the site name's
 * first letter. The manage-mode binder shows or hides the checkbox, and the check binder ticks it
 * when the row's position is in SelectList. IsManaged and SelectList only take effect the next
 * time GetView runs, so callers change them and then call NotifyDataSetChanged.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Java.Lang;
using System;
using System.Collections.Generic;
using System.IO;
using TelbeLia.Utils;
using Android.Net;
using Microsoft.AppCenter.Crashes;
using Java.IO;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace TelbeLia
{
    public class DomainListViewAdapter : BaseAdapter<DomainListModel>
    {
        /// <summary>
        /// Holds a row's child views and is stored in the row's Tag.
        /// </summary>
        public class ViewHolder : Java.Lang.Object
        {
            public TextView Url { get; set; }
            public ImageView FavIco { get; set; }

            public TextView Name { get; set; }

            public CheckBox CheckBox { get; set; }

            public TextView NoFavIco { get; set; }
        }

        List<DomainListModel> _item;
        Context _context;
        /// <summary>
        /// Manage mode shows a checkbox on every row.
        /// </summary>
        private bool _isManaged;
        private bool _isChecked;

        /// <summary>
        /// Holds positions of selected rows rather than the models, so it has to be updated
        /// whenever the item list changes.
        /// </summary>
        private List<int> _selectList;

        public DomainListViewAdapter(Context context, List<DomainListModel> item)
        {
            _item = item;
            _context = context;
            _isManaged = false;
            _isChecked = false;

            SelectList = new List<int>();
        }


        public bool IsManaged
        {
            get
            {
                return _isManaged;
            }
            set
            {
                _isManaged = value;
            }
        }

        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
            }
        }

        public List<int> SelectList
        {
            get
            {
                return _selectList;
            }
            set
            {
                _selectList = value;
            }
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
            // The row id is simply its position.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ViewHolder viewHolder = null;
            
            // A new row is inflated on every call and convertView is ignored. Each row therefore
            // gets fresh views, and no state from a recycled row carries over.
            convertView = LayoutInflater.From(_context).Inflate(Resource.Layout.sitelistlayout, null);
            viewHolder = new ViewHolder();
            viewHolder.Name = convertView.FindViewById<TextView>(Resource.Id.menuText);
            viewHolder.Url = convertView.FindViewById<TextView>(Resource.Id.urlText);
            viewHolder.FavIco = convertView.FindViewById<ImageView>(Resource.Id.favIco);
            viewHolder.CheckBox = convertView.FindViewById<CheckBox>(Resource.Id.selectCheckBox);
            viewHolder.NoFavIco = convertView.FindViewById<TextView>(Resource.Id.noFavIco);
            convertView.Tag = viewHolder;

            viewHolder.Name.Text = _item[position].Name;
            viewHolder.Url.Text = _item[position].Url;
           
            // binding image
            BindSiteListFavIcoView(viewHolder.NoFavIco, viewHolder.FavIco, _item[position].Name, _item[position].FavIcoUrl, _item[position].Favico);


            // binding manage mode
            BindManageMode(viewHolder.CheckBox, _isManaged);

            // Runs after BindManageMode, and sets the checked state even when the checkbox is
            // hidden.
            BindDomainCheckStatus(_selectList, viewHolder.CheckBox, position);

            return convertView;
        }

        private void BindDomainCheckStatus(List<int> selectlist, CheckBox selectcheckbox, int p)
        {
            // A linear search, so a position listed twice still just counts as checked.
            if (selectlist.IndexOf(p) > -1)
            {
                selectcheckbox.Checked = true;
            }
            else
            {
                selectcheckbox.Checked = false;
            }
        }

        private void BindManageMode(CheckBox selectcheckbox, bool ismanaged)
        {
            if (ismanaged)
            {
                selectcheckbox.Visibility = ViewStates.Visible;
            }
            else
            {
                selectcheckbox.Visibility = ViewStates.Gone;
            }
        }

        private void BindSiteListFavIcoView(TextView nofavico, ImageView favico, string sitename, string favicoremoteurl, string favicolocalpath)
        {
            // A null or empty local name means there is no stored icon, for example the empty
            // string that FileHelper.GetRemoteFavIcoSaveAsLocal returns on failure.
            if(string.IsNullOrEmpty(favicolocalpath))
            {
                favico.Visibility = ViewStates.Gone;
                nofavico.Visibility = ViewStates.Visible;
                nofavico.SetBackgroundResource(Resource.Layout.textviewbackground);
                nofavico.TextSize = 20;
                // Of these three gravity assignments, only the last one, Center, stays in effect.
                nofavico.Gravity = GravityFlags.CenterHorizontal;
                nofavico.Gravity = GravityFlags.CenterVertical;
                nofavico.Gravity = GravityFlags.Center;
                // Name needs at least one character here. For a site named "Portal" the
                // placeholder shows "P".
                nofavico.Text = sitename.Substring(0,1);
            }
            else
            {
                // A null bitmap from a failed download leaves the image view empty.
                favico.SetImageBitmap(GetLocalFavIcoImage(favicolocalpath, favicoremoteurl));
            }
        }

        public override void NotifyDataSetChanged()
        {
            base.NotifyDataSetChanged();
        }


        public Android.Graphics.Bitmap GetRemoteFavIcoImage(string favicoUrl)
        {
            // WebClientHelper creates the request, and the download runs synchronously on the
            // caller's thread.
            var request = WebClientHelper.CreateHttpWebRequest(favicoUrl);

            try
            {
                using (var response = request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                {
                    return BitmapFactory.DecodeStream(stream);
                }
            }
            catch (System.Exception ex)
            {
                // Any failure is reported to App Center Crashes, and the method returns null
                // instead of throwing.
                Crashes.TrackError(ex);
                return null;
            }
        }

        public Android.Graphics.Bitmap GetLocalFavIcoImage(string filename, string url)
        {
            // This is the same directory expression FileHelper uses, so file names it saves are
            // found here.
            string filedir = _context.GetExternalFilesDir(Android.OS.Environment.DataDirectory.ToString()).ToString();

            filename = System.IO.Path.Combine(filedir, filename);

            Java.IO.File file = new Java.IO.File(filename);

            // A missing local file triggers a remote download every time the row is bound. The
            // downloaded image is not saved here.
            if (!file.Exists())
            {
                return GetRemoteFavIcoImage(url);
            }
            else
            {
                return BitmapFactory.DecodeFile(filename);
            }
        }
    }
}
