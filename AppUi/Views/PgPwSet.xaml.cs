/*
 * A password page that either checks a typed password against the stored device password or, in
 * edit mode, replaces it. btn_Cha_Clicked switches between the check grid and the change grid.
 * btn_Ok_Clicked validates the input, sets IsOk on success and navigates back. Once the page has
 * been removed from the navigation stack, it passes itself to
 * AppCommon.MainPage.OnPasswordReturned, which can then read IsOk.
 */
namespace AppUi.Views;

public partial class PgPwSet : ContentPage
{
    /// <summary>
    /// When false, the check grid grd_pw is active; when true, the change grid grd_cha is active.
    /// Only btn_Cha_Clicked changes it.
    /// </summary>
    private bool _isEdit;

    /// <summary>
    /// Stays false unless a check or change succeeds.
    /// </summary>
    public bool IsOk { get; set; }
    public PgPwSet()
    {
        InitializeComponent();
        this.Unloaded += OnPageUnloaded;
    }
    private void OnPageUnloaded(object sender, EventArgs e)
    {
        // Reports back only once the page has left the navigation stack, not on an unload while it
        // is still stacked.
        if (!Shell.Current.Navigation.NavigationStack.Contains(this))
        {
            AppCommon.MainPage.OnPasswordReturned(this);
        }
    }
    private async void btn_Close_Clicked(object sender, EventArgs e)
    {
        await Shell.Current.GoToAsync("..");
    }
    private async void btn_Ok_Clicked(object sender, EventArgs e)
    {
        if (_isEdit)
        {
            string sOldPw = "";
            // Null entry text is treated as an empty string, so the Equals comparisons never run
            // on null.
            if (txt_Old.Text != null) sOldPw = txt_Old.Text;
            if (!sOldPw.Equals(DevOpt.CSysMess.Dm.DevPw.GetPw()))
            {
                lbl_EdTips.Text = "Old password error.";
                lbl_EdTips.IsVisible = true;
                return;
            }
            string sNewPw = "";
            if (txt_New.Text != null) sNewPw = txt_New.Text;
            string sRewPw = "";
            if (txt_Rew.Text != null) sRewPw = txt_Rew.Text;
            if (!sNewPw.Equals(sRewPw))
            {
                lbl_EdTips.Text = "The new password does not match the review password.";
                lbl_EdTips.IsVisible = true;
                return;
            }
            if (sNewPw == "")
            {
                // An empty new password is stored as eight zero bytes.
                DevOpt.CSysMess.Dm.DevPw.PwChars = new byte[8];
            }
            else
            {
                // The UTF-8 bytes are padded with zeros to at least eight bytes. For example,
                // "abc" gives 3 bytes plus 5 zeros; longer passwords are not truncated.
                char[] chars = sNewPw.ToArray();
                List<byte> bytes = new List<byte>(System.Text.Encoding.UTF8.GetBytes(chars));
                while (bytes.Count < 8)
                {
                    bytes.Add(0);
                }
                DevOpt.CSysMess.Dm.DevPw.PwChars = bytes.ToArray();
            }
            byte[]? data = null;
            DevOpt.AmFunBuild.PwSet(DevOpt.CSysMess.Dm.DevInfo.ProId, sNewPw, true, ref data);
            // Set before navigating back, so the unload callback sees the result.
            IsOk = true;
            await Shell.Current.GoToAsync("..");
        }
        else
        {
            string sOldPw = "";
            if (txt_Pw.Text != null) sOldPw = txt_Pw.Text;
            if (sOldPw.Equals(DevOpt.CSysMess.Dm.DevPw.GetPw()))
            {
                IsOk = true;
                await Shell.Current.GoToAsync("..");
            }
            else
            {
                lbl_Tips.IsVisible = true;
            }
        }
    }
    private void btn_Cha_Clicked(object sender, EventArgs e)
    {
        // Clears both error labels so a message from one mode does not show in the other.
        lbl_EdTips.IsVisible = false;
        lbl_Tips.IsVisible = false;

        if (_isEdit)
        {
            grd_cha.IsVisible = false;
            grd_pw.IsVisible = true;
            _isEdit = false;
            btn_Cha.Text = "Change password";
        }
        else
        {
            grd_cha.IsVisible = true;
            grd_pw.IsVisible = false;
            _isEdit = true;
            btn_Cha.Text = "Cancel";
        }
    }
    private void OnEntryCompleted(object sender, EventArgs e)
    {
        ((Entry)sender).Unfocus();
    }

}
