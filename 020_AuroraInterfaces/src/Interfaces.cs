using System;

namespace Aurora.Interfaces
{
    public interface IAuroraCommand { }
    public interface IAuroraConnector { }
    public interface IAuroraCreateObject { }
    public interface IAuroraDefaultService { }
    public interface IAuroraDesigner { }
    public interface IAuroraDocument { }
    public interface IAuroraDocumentTree { }
    public interface IAuroraEditor { }
    public interface IAuroraElement { }
    public interface IAuroraPlugin { }
    public interface IAuroraTheme { }
    public interface IAuroraThemeManager { }
    public interface IControlPanel { }
    public interface INameCreationService { }
    public interface IPropertyPanel { }
    public interface ISolutionExplorer { }
    public interface IToolbox { }
    public interface IToolboxEntry { }
    public interface IUserSettings { }
    public interface IXAMLDocument { }
    public interface IXAMLLibrary { }
}

namespace Aurora.Interfaces.Services
{
    public interface ICommandManagementService { }
    public interface IContextMenuManager { }
    public interface IEditorRegistrationService { }
    public interface IElementRegistrationService { }
    public interface ISelectionService { }
}
