/*
 * Screen that lists saved web sites, reads them from and writes them to a file through FileHelper,
 * and lets the user open, add, edit, delete or batch-delete entries. Tapping an entry marks it as
 * last visited, saves the list and starts MainActivity with its URL and name. The add and edit
 * dialogs share one inflated form, whose scan icon asks for camera permission and fills the
 * address field from a scanned code. domainlist is handed to the adapter when it is created and is
 * later changed in place, and each change is followed by a save and NotifyDataSetChanged. In
 * manage mode, taps toggle indexes in the adapter's SelectList instead of opening a site.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using TelbeLia.Model;
using TelbeLia.Utils;
using Java.Lang;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Net;
using ZXing;
using ZXing.Mobile;
using AlertDialog = Android.App.AlertDialog;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace TelbeLia
{
	/// <summary>
	/// Portrait-only activity with an empty label; the toolbar from InitToolbar serves as the
	/// action bar.
	/// </summary>
	[Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	class SettingsActivity : AppCompatActivity
	{
		Toolbar toolbar;

		ImageButton add;
		ImageButton about;
		Button manage;

		ListView list;
		/// <summary>
		/// Saved sites in display order. ListView positions index straight into this list, and
		/// InitDomainListView replaces this first instance.
		/// </summary>
		List<DomainListModel> domainlist = new List<DomainListModel>();
		DomainListViewAdapter adapter;
		SwitchDomainAdapter switchDomainAdapter;

		FileHelper fileHelper;

		LinearLayout manageBar;

		/// <summary>
		/// Set by the first back press while the list is empty, and cleared again two seconds later
		/// by a delayed handler.
		/// </summary>
		bool doubleBackToExitPressedOnce = false;

		// 用于批量管理
		CheckBox selectAll;
		TextView selectCount;
		Button deleteDomainButton;
		//用于跟踪添加或修改域名时的扫码
		EditText currentDomainEditText;

		//测试用的关键字
		static readonly string ErrorTrackerTest = "I want exception";

		/// <summary>
		/// InitPageView must run before InitDomainListView, because the latter reads through the
		/// fileHelper created there and may open the add dialog at once.
		/// </summary>
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.settings_layout);

			InitPageView();
			InitToolbar();
			InitDomainListView();

		}

		#region 界面初始化
		private void InitPageView()
		{
			fileHelper = new FileHelper(BaseContext, FileHelper.FILENAME);

			add = FindViewById<ImageButton>(Resource.Id.domain_add);
			manage = FindViewById<Button>(Resource.Id.manage);
			about = FindViewById<ImageButton>(Resource.Id.btn_about);

			selectAll = FindViewById<CheckBox>(Resource.Id.select_all);
			selectCount = FindViewById<TextView>(Resource.Id.select_count);
			deleteDomainButton = FindViewById<Button>(Resource.Id.domain_delete);

			add.Clickable = true;
			manage.Clickable = true;
			about.Clickable = true;

			selectAll.Click += (s, e) => { SelectAllCheckBox(); };
			add.Click += (s, e) => { ShowAddDomainDialog(); };
			// The manage bar is looked up on each click and passed in, so BindEnterManageMode can
			// show or hide it.
			manage.Click += (s, e) =>
			{
				manageBar = FindViewById<LinearLayout>(Resource.Id.bar_manage);
				BindEnterManageMode(manage, manageBar);
			};
			about.Click += (s, e) =>
			{
				Intent intent = new Intent(this, typeof(AboutActivity));
				StartActivity(intent);
			};
			// Batch delete removes whatever indexes are currently in the adapter's SelectList.
			deleteDomainButton.Click += (s, e) => { BindDomainListBatchDelete(deleteDomainButton, selectCount); };

		}

		private void InitToolbar()
		{
			toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
			SetSupportActionBar(toolbar);
		}

		private void InitDomainListView()
		{
			list = FindViewById<ListView>(Resource.Id.domain_list);

			// Starts empty, so a missing file gives an empty list, and the add dialog below then
			// opens.
			domainlist = new List<DomainListModel>();

			if (fileHelper.IsDomainFileExist())
			{
				domainlist = fileHelper.ReadDomainsXml();
			}

			adapter = new DomainListViewAdapter(this, domainlist);
			switchDomainAdapter = new SwitchDomainAdapter(this, domainlist);

			// Both handlers check adapter.IsManaged to decide between opening, selecting and
			// editing.
			list.ItemClick += DomainListItemClick;
			list.ItemLongClick += DomainListItemLongClick;

			list.Adapter = adapter;

			// With no saved sites, the user is asked to add one right away.
			if (domainlist.Count == 0)
			{
				ShowAddDomainDialog();
			}
		}

		private bool UpdateDomainList(List<DomainListModel> _list)
		{
			return fileHelper.SaveDomainsXML(_list);
		}

		private void DomainListItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			// Outside manage mode, the tapped entry becomes the only one flagged IsLastVisit and
			// the list is saved. Its Url and Name go to MainActivity under the "domain" and
			// "domainname" extras, and this activity finishes. In manage mode the tap toggles that
			// entry's selection instead.
			if (!adapter.IsManaged)
			{
				for (int index = 0; index < domainlist.Count; index++)
				{
					domainlist[index].IsLastVisit = false;
				}
				domainlist[e.Position].IsLastVisit = true;
				fileHelper.SaveDomainsXML(domainlist);
				Intent intent = new Intent(this, typeof(MainActivity));
				intent.PutExtra("domain", domainlist[e.Position].Url);
				intent.PutExtra("domainname", domainlist[e.Position].Name);
				StartActivity(intent);
				Finish();
			}
			else
			{
				AddClickItemIntoSelectList(selectCount, deleteDomainButton, selectAll, e.Position);
			}
		}

		/// <summary>
		/// 全选CheckBox
		/// </summary>
		private void SelectAllCheckBox()
		{
			// Rebuilds the selection from scratch: a checked box selects every index from 0 to
			// Count-1, and an unchecked box leaves the list empty, which clears all. For example,
			// three items with the box checked give [0,1,2] and the count text "3".
			if (adapter.Count == 0) return;
			adapter.SelectList = new List<int>();
			for (int index = 0; index < adapter.Count; index++)
			{
				if (selectAll.Checked)
				{
					adapter.SelectList.Add(index);
				}
			}
			adapter.NotifyDataSetChanged();
			selectCount.Text = adapter.SelectList.Count.ToString();

			// With nothing selected the delete button is grey and disabled; otherwise it takes its
			// active color and is enabled.
			if (adapter.SelectList.Count == 0)
			{
				deleteDomainButton.SetBackgroundColor(new Color(189, 189, 189));
				deleteDomainButton.Enabled = false;
			}
			else
			{
				deleteDomainButton.SetBackgroundColor(new Color(241, 118, 94));
				deleteDomainButton.Enabled = true;
			}
		}

		/// <summary>
		/// 单击添加至列表
		/// </summary>
		private void AddClickItemIntoSelectList(TextView tv_selectcount, Button btn_delete, CheckBox cb_selectall, int position)
		{
			cb_selectall.Checked = false;
			// SelectList holds ints, so Remove takes the position value here, not an index into
			// the list.
			if (adapter.SelectList.IndexOf(position) > -1)
			{
				adapter.SelectList.Remove(position);
			}
			else
			{
				adapter.SelectList.Add(position);
			}
			adapter.NotifyDataSetChanged();

			if (adapter.SelectList.Count == 0)
			{
				btn_delete.SetBackgroundColor(new Color(189, 189, 189));
				btn_delete.Enabled = false;
			}
			else
			{
				btn_delete.SetBackgroundColor(new Color(241, 118, 94));
				btn_delete.Enabled = true;
			}

			// Select-all is checked again only when every item is selected; for example, tapping
			// the last unselected one of four items gives 4 of 4.
			if (adapter.SelectList.Count == domainlist.Count)
			{
				cb_selectall.Checked = true;
			}
			else
			{
				cb_selectall.Checked = false;
			}

			tv_selectcount.Text = adapter.SelectList.Count.ToString();
		}

		private void DomainListItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
		{
			// Long presses are ignored in manage mode. Otherwise the menu offers modify as item 0
			// and delete as item 1 for the pressed position.
			if (adapter.IsManaged)
			{
				return;
			}
			var modifyDeleteDiaglog = new AlertDialog.Builder(this);
			string[] items = new string[] { this.Resources.GetString(Resource.String.modify_website), this.Resources.GetString(Resource.String.delete_website) };
			modifyDeleteDiaglog.SetTitle(this.Resources.GetString(Resource.String.website_choice));
			modifyDeleteDiaglog.SetItems(items, (_sender, _e) =>
			{
				switch (_e.Which)
				{
					case 0://编辑
						ShowEditDomainDialog(e.Position);
						break;
					case 1://删除
						DeleteDomainInfo(e.Position);
						break;
				}
			});
			var dialog = modifyDeleteDiaglog.Create();
			dialog.Show();
			ShowSoftKeyBoard(dialog);
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
		{
			// The camera request made through RunTimePermissionHelper from the scan button;
			// scanning starts only if every requested permission was granted, and an empty result
			// (a cancelled request) counts as denied.
			if (requestCode == RunTimePermissionHelper.CameraAndExternalStoragePermissionRequestCode)
			{
				if (grantResults.Length > 0)
				{
					bool result = true;
					foreach (var i in grantResults)
					{
						if (i != Android.Content.PM.Permission.Granted)
						{
							result = false;
						}
					}

					if (result)
					{
						ScanQRCode();

						return;
					}
				}

				Toast.MakeText(this, this.Resources.GetString(Resource.String.err_camera_no_permission), ToastLength.Long).Show();
			}
		}

		private void ScanQRCode()
		{
			// Runs on the UI thread. The async lambda awaits the scanner and then writes to
			// currentDomainEditText, so the scan icon click must set that field first.
			RunOnUiThread(new Runnable(async () =>
			{
				MobileBarcodeScanner.Initialize(Application);

				var opts = new MobileBarcodeScanningOptions();
				// Accepts CODE_128, EAN_13, EAN_8 and QR codes.
				opts.PossibleFormats = new List<BarcodeFormat>() { ZXing.BarcodeFormat.CODE_128, ZXing.BarcodeFormat.EAN_13, ZXing.BarcodeFormat.EAN_8, ZXing.BarcodeFormat.QR_CODE };

				var scanner = new MobileBarcodeScanner();
				scanner.UseCustomOverlay = true;

				var customOverlay = new ZxingOverlayView(this) { TopText = Resources.GetString(Resource.String.barcode_header), BottomText = Resources.GetString(Resource.String.barcode_footer) };
				scanner.CustomOverlay = customOverlay;

				// Tapping the custom overlay turns the flashlight on or off.
				customOverlay.Click += (changeSender, changeEvent) => { scanner.ToggleTorch(); };

				var result = await scanner.Scan(opts);

				// A null result shows a scan error toast and leaves the field as it was.
				if (result == null)
				{
					Toast.MakeText(this, Resources.GetString(Resource.String.scan_error), ToastLength.Short).Show();
					return;
				}

				string resultStr = result.ToString();
				// A scan that is not a valid URL empties the field. A valid one is URL-decoded
				// first, and the caret then moves to the end.
				if (!WebClientHelper.IsValidUrlFormat(resultStr))
				{
					currentDomainEditText.Text = "";
					Toast.MakeText(this, Resources.GetString(Resource.String.barcode_result_not_correct_tip), ToastLength.Short).Show();
					return;
				}
				resultStr = DecodeUserInputUrl(resultStr);

				currentDomainEditText.Text = resultStr;
				currentDomainEditText.SetSelection(currentDomainEditText.Text.Length);
			}));
		}

		private DomainListModel BuildDomainInfo(string url)
		{
			// fav is kept only when the helper returns true; otherwise it is overwritten just
			// below.
			var isOldFenlelinServer = WebClientHelper.IsFenlelinApp(url, out string fav);
			//如果不是老的fenlelin server，直接默认网站存在 favicon.ico文件
			if (!isOldFenlelinServer)
			{
				fav = url + "/favicon.ico";
			}
			// How the app name is looked up depends on the server kind found above.
			var appName = WebClientHelper.FetchAppName(url, isOldFenlelinServer);
			return BuildDomainInfo(url, fav, appName);
		}

		/// <summary>
		/// A null or empty appName falls back to the localized unknown-app label. The favicon is
		/// stored locally through FileHelper, while FavIcoUrl keeps the remote address.
		/// </summary>
		private DomainListModel BuildDomainInfo(string domain, string faviconUrl, string appName)
		{
			DomainListModel domainlistmodel = new DomainListModel();
			if (string.IsNullOrEmpty(appName))
			{
				domainlistmodel.Name = this.Resources.GetString(Resource.String.unknow_app);
			}
			else
			{
				domainlistmodel.Name = appName;
			}
			domainlistmodel.Url = domain;
			domainlistmodel.Favico = fileHelper.GetRemoteFavIcoSaveAsLocal(faviconUrl);
			domainlistmodel.FavIcoUrl = faviconUrl;

			return domainlistmodel;
		}

		/// <summary>
		/// Exactly one icon shows at a time: scan when the field is empty, clear when it has text.
		/// </summary>
		private void BindChangeEditTextDisplayDrawable(string siteAddress, ImageView scanImage, ImageView clearImage)
		{
			if (string.IsNullOrEmpty(siteAddress))
			{
				scanImage.Visibility = ViewStates.Visible;
				clearImage.Visibility = ViewStates.Gone;
			}
			else
			{
				scanImage.Visibility = ViewStates.Gone;
				clearImage.Visibility = ViewStates.Visible;
			}
		}
		#endregion 界面初始化

		#region 域名管理操作

		/// <summary>
		/// 进入管理模式
		/// </summary>
		private void BindEnterManageMode(Button btn_manage, LinearLayout bar_manage)
		{
			//加载批量管理按钮的相关信息
			if (adapter.IsManaged)
			{
				// Leaving manage mode drops the selection and resets the counter, delete button
				// and select-all box to their idle state. Entering only sets the flag and shows
				// the bar.
				adapter.IsManaged = false;
				adapter.SelectList = new List<int>();
				selectCount.Text = adapter.SelectList.Count.ToString();
				deleteDomainButton.SetBackgroundColor(new Color(189, 189, 189));
				deleteDomainButton.Enabled = false;
				selectAll.Checked = false;
				btn_manage.Text = this.Resources.GetString(Resource.String.select);
				bar_manage.Visibility = ViewStates.Gone;
			}
			else
			{
				adapter.IsManaged = true;
				btn_manage.Text = this.Resources.GetString(Resource.String.exit_edit_website);
				bar_manage.Visibility = ViewStates.Visible;
			}
			adapter.NotifyDataSetChanged();
		}

		/// <summary>
		/// 批量删除文件列表
		/// </summary>
		private void BindDomainListBatchDelete(Button btn_delect, TextView tv_selectcount)
		{
			// Sorting ascending and then removing from the highest index down keeps the lower
			// indexes valid. For example, a selection of [1,3] on five items removes index 3 first
			// and then 1. Removing 1 first would shift the old item 3 down to index 2.
			if (adapter.SelectList.Count > 0)
			{
				// 升序排序
				adapter.SelectList.Sort();

				// 这里需要倒序循环，不然会出现索引偏离的状况
				for (int selectindex = adapter.SelectList.Count - 1; selectindex >= 0; selectindex--)
				{
					this.domainlist.RemoveAt(adapter.SelectList[selectindex]);
				}
				this.fileHelper.SaveDomainsXML(domainlist);
				adapter.SelectList = new List<int>();
				adapter.NotifyDataSetChanged();
				tv_selectcount.Text = adapter.SelectList.Count.ToString();
				btn_delect.SetBackgroundColor(new Color(189, 189, 189));
				btn_delect.Enabled = false;
				Toast.MakeText(this, this.Resources.GetString(Resource.String.delete_success), ToastLength.Short).Show();
			}
		}
		#endregion 域名列表操作

		#region 域名增删改
		private View GetEditDomainDialog(DomainListModel model)
		{
			// Builds the shared add and edit form. A null model means add mode, which hides the
			// site name field. A model fills in the address and name and puts each caret at the
			// end.
			View view = LayoutInflater.From(this).Inflate(Resource.Layout.edit_domain_dialog_layout, null);
			if (model == null)
			{
				var siteNameLayout = view.FindViewById<LinearLayout>(Resource.Id.site_name_container);
				siteNameLayout.Visibility = ViewStates.Gone;
			}

			var siteAddressEditText = view.FindViewById<EditText>(Resource.Id.edit_site_address);
			var scanImage = view.FindViewById<ImageView>(Resource.Id.ic_clear_or_scan_address);
			var clearImage = view.FindViewById<ImageView>(Resource.Id.clear_search_key_image);

			// Keeps the scan and clear icons in step with the text, including changes made by
			// code.
			siteAddressEditText.TextChanged += (sender, e) =>
			{
				BindChangeEditTextDisplayDrawable((sender as EditText).Text, scanImage, clearImage);
			};

			// Remembers which address field the scan should fill. The scan then starts here only
			// when StartChecker returns false; when it returns true, the scan is left to
			// OnRequestPermissionsResult.
			scanImage.Click += (sender, args) => 
			{
				currentDomainEditText = siteAddressEditText;

				if (RunTimePermissionHelper.StartChecker(this, this))
				{
					return;
				}
				ScanQRCode();
			}; 

			clearImage.Click += (sender, args) => { siteAddressEditText.Text = ""; };

			if (model != null)
			{
				siteAddressEditText.Text = model.Url;
				siteAddressEditText.SetSelection(siteAddressEditText.Text.Length);

				var siteNameEditText = view.FindViewById<EditText>(Resource.Id.edit_site_name);
				siteNameEditText.Text = model.Name;
				siteNameEditText.SetSelection(siteNameEditText.Text.Length);
				siteNameEditText.Focusable = true;
			}

			return view;
		}

		/// <summary>
		/// Checks run in order: empty address, then an empty name only when editing, then URL
		/// format. The first failure sets error to its localized message. In add mode the name is
		/// not required, because its field is hidden.
		/// </summary>
		bool ValidateValue(string siteName, string siteAddress, bool isAddDomainView, out string error)
		{
			error = null;
			// Typing the ErrorTrackerTest text reports a test exception to App Center Crashes, and
			// validation then goes on with that text.
			if (siteAddress == ErrorTrackerTest)//输入这串关键字时上报一个测试异常
			{
				var exception = new System.Exception(ErrorTrackerTest + " " + DateTime.Now.ToString());
				Crashes.TrackError(exception);
			}

			if (string.IsNullOrEmpty(siteAddress))
			{
				error = this.Resources.GetString(Resource.String.err_site_address_null);
				return false;
			}

			if (!isAddDomainView && string.IsNullOrEmpty(siteName))
			{
				error = this.Resources.GetString(Resource.String.err_site_name_null);
				return false;
			}

			if (!WebClientHelper.IsValidUrlFormat(siteAddress))
			{
				error = this.Resources.GetString(Resource.String.barcode_result_not_correct_tip);
				return false;
			}

			return true;
		}

		/// <summary>
		/// 添加网址的Dialog
		/// </summary>
		private void ShowAddDomainDialog()
		{
			// Passing null puts the shared form into add mode.
			var addDomainView = GetEditDomainDialog(null);
			var editAlertDialog = new AlertDialog.Builder(this);

			editAlertDialog.SetView(addDomainView);
			editAlertDialog.SetMessage(Resource.String.add_website);

			editAlertDialog.SetPositiveButton(this.Resources.GetString(Resource.String.confirm), (sender, args) =>
			{
				OnAddOrEditDomainDailogOKButtonClicked(addDomainView);
			});

			editAlertDialog.SetNegativeButton(this.Resources.GetString(Resource.String.cancel), (sender, args) => { return; });

			var dialog = editAlertDialog.Create();
			dialog.Show();
			// Asks for the soft keyboard to be shown along with the dialog.
			dialog.Window.SetSoftInputMode(SoftInput.StateAlwaysVisible);
		}

		/// <summary>
		/// 编辑网址的Dialog
		/// </summary>
		private void ShowEditDomainDialog(int editIndex)
		{
			//加载布局
			var editDomainView = GetEditDomainDialog(domainlist[editIndex]);
			//创建Dialog
			var editAlertDialog = new AlertDialog.Builder(this);

			editAlertDialog.SetTitle(this.Resources.GetString(Resource.String.edit_website));
			//设置Dialog面板
			editAlertDialog.SetView(editDomainView);
			//设置确认按钮和事件
			editAlertDialog.SetPositiveButton(this.Resources.GetString(Resource.String.confirm), (sender, args) =>
			{
				OnAddOrEditDomainDailogOKButtonClicked(editDomainView, editIndex);
			});
			//设置取消按钮和事件
			editAlertDialog.SetNegativeButton(this.Resources.GetString(Resource.String.cancel), (_s, _ev) => { return; });
			//将配置过的Dialog弹出
			var dialog = editAlertDialog.Create();
			dialog.Show();
			ShowSoftKeyBoard(dialog);
		}

		/// <summary>
		/// editIndex -1 means add. Invalid input shows a toast and stops.
		/// </summary>
		private void OnAddOrEditDomainDailogOKButtonClicked(View domainView, int editIndex = -1)
		{
			var siteNameEditText = domainView.FindViewById<EditText>(Resource.Id.edit_site_name);
			string siteName = siteNameEditText.Text.Trim();

			var siteAddressEditText = domainView.FindViewById<EditText>(Resource.Id.edit_site_address);
			string siteAddress = siteAddressEditText.Text.Trim();

			if (!ValidateValue(siteName, siteAddress, editIndex == -1, out string error))
			{
				Toast.MakeText(Android.App.Application.Context,error, ToastLength.Long).Show();
				return;
			}

			// The connection check runs for edits too, but only an add that fails it asks the user
			// to confirm before saving anyway.
			if (!WebClientHelper.CanConnect(siteAddress) && editIndex == -1)
			{
				//提示用户
				this.ShowMessageDialog(Resources.GetString(Resource.String.notice), string.Format(Resources.GetString(Resource.String.url_connect_fail), siteAddress),
				(s, e) => 
				{
					SaveDomainInfoInternal(editIndex, siteName, siteAddress);
				}, (s, e) => { return; });

				return;
			}

			SaveDomainInfoInternal(editIndex, siteName, siteAddress);
		}

		/// <summary>
		/// Rebuilds the entry from its address, so an edit replaces the item with a freshly built
		/// one and keeps only its IsLastVisit flag. A non-empty typed name then overrides the
		/// fetched name. Adds go to the end of the list. The list is then saved, the ListView
		/// refreshed, and a toast reports the add or the update.
		/// </summary>
		void SaveDomainInfoInternal(int editIndex, string siteName, string siteAddress)
		{
			var info = BuildDomainInfo(siteAddress);
			//增加一条数据
			if (editIndex == -1)
			{
				domainlist.Add(info);
			}
			else
			{
				info.IsLastVisit = domainlist[editIndex].IsLastVisit;
				domainlist[editIndex] = info;
				if (!string.IsNullOrEmpty(siteName))
				{
					domainlist[editIndex].Name = siteName;
				}
			}

			fileHelper.SaveDomainsXML(domainlist);
			//刷新ListView
			adapter.NotifyDataSetChanged();

			string completeMessage = this.Resources.GetString(Resource.String.update_website_success);
			if (editIndex == -1)
			{
				completeMessage = this.Resources.GetString(Resource.String.add_website_success);
			}
			Toast.MakeText(Android.App.Application.Context, completeMessage, ToastLength.Long).Show();
		}
		/// <summary>
		/// 删除网站
		/// </summary>
		private void DeleteDomainInfo(int deleteIndex)
		{
			// Removes the single long-pressed entry, then saves and refreshes without asking
			// first.
			domainlist.RemoveAt(deleteIndex);
			fileHelper.SaveDomainsXML(domainlist);
			adapter.NotifyDataSetChanged();
			Toast.MakeText(Android.App.Application.Context, this.Resources.GetString(Resource.String.delete_website_success), ToastLength.Long).Show();
		}
		#endregion 域名增删改

		private void ShowSoftKeyBoard(AlertDialog dialog)
		{
			dialog.Window.SetSoftInputMode(SoftInput.StateAlwaysVisible);
		}

		private string DecodeUserInputUrl(string url)
		{
			// Percent escapes are decoded and '+' becomes a space; for example, "a%3Ab+c" becomes
			// "a:b c".
			return WebUtility.UrlDecode(url);
		}

		/// <summary>
		/// 再按一次返回键退出
		/// </summary>
		public override void OnBackPressed()
		{
			// Only an empty list needs a double press. The first press sets the flag and shows a
			// hint, and a second press within 2000 ms ends the activity and the process. With
			// sites in the list, back works as usual.
			if (domainlist.Count == 0)
			{
				if (doubleBackToExitPressedOnce)
				{
					base.OnBackPressed();
					JavaSystem.Exit(0);
					Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
					this.FinishAffinity();
				}
				this.doubleBackToExitPressedOnce = true;
				Toast.MakeText(this, this.Resources.GetString(Resource.String.tap_again_to_exit), ToastLength.Short).Show();

				new Handler().PostDelayed(() =>
				{
					doubleBackToExitPressedOnce = false;
				}, 2000);
			}
			else
			{
				base.OnBackPressed();
			}
		}
	}
}
