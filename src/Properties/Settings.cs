using System.Collections.Generic;
using System.Configuration;

namespace WelvaTra.Revit.FamilyManager.Properties;

/// <summary>
/// The user's settings, kept by the .NET settings provider in the user's profile.
/// </summary>
internal sealed class Settings : ApplicationSettingsBase
{
    public static Settings Default { get; } = (Settings)Synchronized(new Settings());

    [UserScopedSetting]
    [DefaultSettingValue("True")]
    public bool FilterSettingsShowCategories
    {
        get => (bool)this[nameof(FilterSettingsShowCategories)];
        set => this[nameof(FilterSettingsShowCategories)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("False")]
    public bool FilterSettingsShowTags
    {
        get => (bool)this[nameof(FilterSettingsShowTags)];
        set => this[nameof(FilterSettingsShowTags)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("False")]
    public bool FilterSettingsShowAllTypes
    {
        get => (bool)this[nameof(FilterSettingsShowAllTypes)];
        set => this[nameof(FilterSettingsShowAllTypes)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("False")]
    public bool IsFilterOptionsVisible
    {
        get => (bool)this[nameof(IsFilterOptionsVisible)];
        set => this[nameof(IsFilterOptionsVisible)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("False")]
    public bool IsParametersPaletteVisible
    {
        get => (bool)this[nameof(IsParametersPaletteVisible)];
        set => this[nameof(IsParametersPaletteVisible)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("True")]
    public bool TreeSettingsShowThumbnails
    {
        get => (bool)this[nameof(TreeSettingsShowThumbnails)];
        set => this[nameof(TreeSettingsShowThumbnails)] = value;
    }

    /// <summary>
    /// Milliseconds before a family's tooltip image shows.
    /// </summary>
    [UserScopedSetting]
    [DefaultSettingValue("500")]
    public uint TreeSettingsThumbnailInitialShowDelay
    {
        get => (uint)this[nameof(TreeSettingsThumbnailInitialShowDelay)];
        set => this[nameof(TreeSettingsThumbnailInitialShowDelay)] = value;
    }

    [UserScopedSetting]
    [SettingsSerializeAs(SettingsSerializeAs.Xml)]
    public List<FamilyFolder> FamilyFolders
    {
        get => (List<FamilyFolder>)this[nameof(FamilyFolders)];
        set => this[nameof(FamilyFolders)] = value;
    }

    /// <summary>
    /// Id of the ribbon tab that holds the panel; empty means the add-in's own tab.
    /// </summary>
    [UserScopedSetting]
    [DefaultSettingValue("")]
    public string RibbonTab
    {
        get => (string)this[nameof(RibbonTab)];
        set => this[nameof(RibbonTab)] = value;
    }

    /// <summary>
    /// The favourites as XML: family file and type name of each.
    /// </summary>
    [UserScopedSetting]
    [DefaultSettingValue("")]
    public string Favorites
    {
        get => (string)this[nameof(Favorites)];
        set => this[nameof(Favorites)] = value;
    }
}
