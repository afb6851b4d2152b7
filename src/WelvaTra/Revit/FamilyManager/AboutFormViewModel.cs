/*
 * Supplies the About window's bindings. The constructor fills the version, the build date, three
 * fixed web addresses and the signed-in user id once. The RequestNavigateUrl command opens
 * whichever address string the view passes as its parameter. Every property setter compares the
 * new value with the current one and raises a change notification through the base class only when
 * they differ, so assigning the same text again is silent. The user id is read from a static value
 * on the plugin, which OnViewActivated fills, so the window shows n/a while that value is still
 * null.
 */
#region USING
using System;
using System.Windows.Input;
using WelvaTra.Revit.FamilyManager.Properties;
using WelvaTra.Shared.Revit;
#endregion USING

namespace WelvaTra.Revit.FamilyManager
{
  public class AboutFormViewModel : BindableBase
  { // class AboutFormViewModel
    private String _version;
    private String _buildDate;
    private String _appStoreUrl;
    private String _productPageUrl;
    private String _privacyPolicyUrl;
    private String _userId;
    private ICommand _requestNavigateUrl;

    public String Version
    { // Version property
      get => _version;
      set
      { // set 
        if (Equals(value, _version)) return;
        _version = value;
        OnPropertyChanged();
      } // set
    } // Version property

    public String BuildDate
    { // BuildDate property
      get => _buildDate;
      set
      { // set 
        if (Equals(value, _buildDate)) return;
        _buildDate = value;
        OnPropertyChanged();
      } // set
    } // BuildDate property
    public String AppStoreUrl
    { // AppStoreUrl property
      get => _appStoreUrl;
      set
      { // set 
        if (Equals(value, _appStoreUrl)) return;
        _appStoreUrl = value;
        OnPropertyChanged();
      } // set
    } // AppStoreUrl property
    public String ProductPageUrl
    { // ProductPageUrl property
      get => _productPageUrl;
      set
      { // set 
        if (Equals(value, _productPageUrl)) return;
        _productPageUrl = value;
        OnPropertyChanged();
      } // set
    } // ProductPageUrl property
    public String PrivacyPolicyUrl
    { // PrivacyPolicyUrl property
      get => _privacyPolicyUrl;
      set
      { // set 
        if (Equals(value, _privacyPolicyUrl)) return;
        _privacyPolicyUrl = value;
        OnPropertyChanged();
      } // set
    } // PrivacyPolicyUrl property
    public String UserId
    { // UserId property
      get => _userId;
      set
      { // set 
        if (Equals(value, _userId)) return;
        _userId = value;
        OnPropertyChanged();
      } // set
    } // UserId property

    /// <summary>
    /// Created on first read and cached, so the view always binds to the same command instance. The
    /// parameter is cast with as, so any non-string parameter reaches OnRequestNavigateUrl as null.
    /// </summary>
    public ICommand RequestNavigateUrl => _requestNavigateUrl ?? (_requestNavigateUrl =
      new CCommand(t => OnRequestNavigateUrl(t as String), true));

    // Constructor
    public AboutFormViewModel()
    { // ctor
      Version = AssemblyUtils.AssemblyVersion;
      // The build date is parsed from a resource string and reduced to the short date form of the
      // current culture.
      BuildDate = AssemblyUtils.GetBuildDateFromResourceString(Resources.BuildDate)
        .ToShortDateString();
      AppStoreUrl =
        "https://apps.autodesk.com/RVT/en/Detail/Index?id=APP_STORE_APP_ID";

      ProductPageUrl = "https://vendor.example/";
      PrivacyPolicyUrl = "https://vendor.example/app-store-privacy-policy/";

      // Falls back to n/a when the plugin has not yet recorded a login id.
      UserId = FamilyManagerPlugin.UserId ?? "n/a";
    } // ctor

    /// <summary>
    /// The string goes straight to Process.Start, so the shell opens it with its default handler.
    /// </summary>
    private void OnRequestNavigateUrl(String t)
    { // RequestNavigateUrl
      System.Diagnostics.Process.Start(t);
    } // RequestNavigateUrl
  } // class AboutFormViewModel
} // namespace
