// Stand-in for the host IDE's API (PELTELOR.ElreVia.*): only the types and members that the
// plug-in calls. Interfaces are what the plug-in implements or receives; the few classes do the
// plain work the plug-in expects of them. Host.cs holds the IDE side that serves them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Core
{
    public interface IEngine
    {
        PELTELOR.ElreVia.Core.Views.IFrame Frame { get; }
        IProgressCallback StartLengthyOperation();
        IProjectManager Projects { get; }
        PELTELOR.ElreVia.Core.Commands.ICommandManager CommandManager { get; }
    }

    public interface IProgressCallback
    {
        bool Abortable { set; }
        bool Aborting { get; }
        void NextTask(string stTask, int nTotalSteps, string stUnit);
        void TaskProgress(string stText);
        void Finish();
    }

    public interface IProjectManager
    {
        IProject PrimaryProject { get; }
    }

    public interface IProject
    {
        int Handle { get; }
        Guid ActiveApplication { get; }
        ISVNode[] SelectedSVNodes { get; }
    }

    public interface ISVNode
    {
        PELTELOR.ElreVia.Core.Objects.IMetaObjectStub GetMetaObjectStub();
    }
}

namespace PELTELOR.ElreVia.Core.ComponentModel
{
    public class ComponentModel
    {
        public static ComponentModel Singleton { get; } = new ComponentModel();

        /// <summary>
        /// Fills every [InjectSingleInstance] property of type ISharedSingleInstanceProvider&lt;T&gt;
        /// with a provider of the host's service T, then calls InjectionComplete.
        /// </summary>
        public void InjectDependencies(object target, Type targetType)
        {
            foreach (PropertyInfo property in targetType.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (property.GetCustomAttribute<InjectSingleInstanceAttribute>() == null || !property.PropertyType.IsGenericType
                    || property.PropertyType.GetGenericTypeDefinition() != typeof(ISharedSingleInstanceProvider<>))
                    continue;
                Type serviceType = property.PropertyType.GetGenericArguments()[0];
                object provider = Activator.CreateInstance(typeof(SharedSingleInstanceProvider<>).MakeGenericType(serviceType));
                property.SetValue(target, provider);
            }
            (target as IDependencyInjectable)?.InjectionComplete();
        }

        private class SharedSingleInstanceProvider<T> : ISharedSingleInstanceProvider<T>
        {
            public T Value { get { return (T)PELTELOR.ElreVia.Host.Host.GetService(typeof(T)); } }
        }
    }

    public interface IDependencyInjectable
    {
        void InjectionComplete();
    }

    public interface ISharedSingleInstanceProvider<T>
    {
        T Value { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class InjectSingleInstanceAttribute : Attribute
    {
        public bool Shared { get; set; }
    }
}

namespace PELTELOR.ElreVia.Core.Components
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public class TypeGuidAttribute : Attribute
    {
        public TypeGuidAttribute(string stGuid) { Guid = new Guid(stGuid); }
        public Guid Guid { get; }
    }

    public class ComponentManager
    {
        public static ComponentManager Singleton { get; } = new ComponentManager();

        /// <summary>The installation folder that holds the delivery folders; the host sets it from its settings.</summary>
        public string RootFolder { get; set; }
    }
}

namespace PELTELOR.ElreVia.Core.Commands
{
    public interface ICommand
    {
        Guid Category { get; }
        string Name { get; }
        string Description { get; }
        string ToolTipText { get; }
        Icon SmallIcon { get; }
        Icon LargeIcon { get; }
        bool Enabled { get; }
        string[] BatchCommand { get; }
        void AddedToUI();
        void RemovedFromUI();
        bool IsVisible(bool bContextMenu);
        void ExecuteBatch(string[] arguments);
    }

    public interface IStandardCommand : ICommand
    {
        string[] CreateBatchArguments();
    }

    public interface ICommandCategory
    {
        string Text { get; }
        string Description { get; }
    }

    public interface ICommandManager
    {
        ICommand GetCommand(Guid commandGuid);
    }
}

namespace PELTELOR.ElreVia.Core.Messages
{
    public enum Severity
    {
        FatalError,
        Error,
        Warning,
        Information,
        Log,
    }

    public interface IMessage
    {
        int ProjectHandle { get; }
        Guid ObjectGuid { get; }
        long Position { get; }
        short PositionOffset { get; }
        short Length { get; }
        string Text { get; }
        Severity Severity { get; }
    }

    public interface IMessageCategory
    {
        string Text { get; }
        Icon Icon { get; }
    }

    public interface IMessageStorage
    {
        void ClearMessages(IMessageCategory category);
        void AddMessage(IMessageCategory category, IMessage message);
    }
}

namespace PELTELOR.ElreVia.Core.Options
{
    public enum OptionRoot
    {
        Options,
        User,
        HKCU,
        Target,
    }

    public interface IOptionKey
    {
        IOptionKey CreateSubKey(string stName);
        bool HasValue(string stValueName, Type valueType);
        object this[string stValueName] { get; set; }
    }

    public delegate void OptionEventHandler(object sender, OptionEventArgs e);

    public class OptionEventArgs : EventArgs
    {
        public OptionEventArgs(IOptionKey key) { OptionKey = key; }
        public IOptionKey OptionKey { get; }
    }

    public interface IOptionStorage
    {
        IOptionKey GetRootKey(OptionRoot root);
        event OptionEventHandler OptionChanged;
    }

    public interface IOptionEditor
    {
        string Name { get; }
        string Description { get; }
        Icon SmallIcon { get; }
        Icon LargeIcon { get; }
        OptionRoot OptionRoot { get; }
        Control CreateControl();
        bool Save(Control control, ref string stMessage, ref Control failedControl);
    }
}

namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IObject
    {
    }

    public interface IMetaObject
    {
        IObject Object { get; }
    }

    public interface IMetaObjectStub
    {
        Guid ObjectGuid { get; }
        Guid ParentObjectGuid { get; }
        Type ObjectType { get; }
    }

    public interface IObjectManager13
    {
        bool ExistsObject(int nProjectHandle, Guid objectGuid);
        IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid objectGuid);
        IMetaObject GetObjectToRead(int nProjectHandle, Guid objectGuid);
        IMetaObject GetObjectToModify(int nProjectHandle, Guid objectGuid);
        void SetObject(IMetaObject metaObject, bool bCommit, object tag);
    }
}

namespace PELTELOR.ElreVia.Core.TargetSettings
{
    public interface ITargetSettingsManager2
    {
        ITargetSettingsCollection Settings { get; }
        IRegisteredTargetSetting RegisterSetting(string stPath, object defaultValue, string stDescription, string stAttributes);
    }

    public interface ITargetSettingsCollection
    {
        ITargetSettings GetTargetSettingsById(PELTELOR.ElreVia.Core.Device.IDeviceIdentification deviceId);
    }

    public interface ITargetSettings
    {
        ITargetSettingsSections Sections { get; }
    }

    public interface ITargetSettingsSections
    {
        object this[string stSectionName] { get; }
    }

    public interface IRegisteredTargetSetting
    {
        bool GetBoolValue(ITargetSettings settings);
    }

    public interface ITargetSettingsProvider
    {
    }

    public interface ITargetSettingsUser
    {
    }
}

namespace PELTELOR.ElreVia.Core.Device
{
    public interface IDeviceIdentification
    {
        int Type { get; }
        string Id { get; }
    }

    public interface ICustomDeviceIdentificationActivator
    {
        bool IsMatch(IDeviceIdentification identToMatch, IDeviceIdentification identToCheck, bool bIsSettingActivePath, out string stLocalizedErrorText);
    }
}

namespace PELTELOR.ElreVia.DeviceObject
{
    public interface IDeviceObject : PELTELOR.ElreVia.Core.Objects.IObject
    {
        PELTELOR.ElreVia.Core.Device.IDeviceIdentification DeviceIdentification { get; }
    }
}

namespace PELTELOR.ElreVia.TaskConfig
{
    public interface ITaskConfigObject5 : PELTELOR.ElreVia.Core.Objects.IObject
    {
        string[] ExternalEvents { get; }
        void AddExternalEvent(string stEventName);
        void RemoveExternalEvent(string stEventName);
    }
}

namespace PELTELOR.ElreVia.Core.Views
{
    [Flags]
    public enum DockingPosition
    {
        Floating = 1,
        Left = 2,
        All = 0xFF,
    }

    public interface IView
    {
        Control Control { get; }
        Control[] Panes { get; }
        string Caption { get; }
        string Description { get; }
        Icon SmallIcon { get; }
        Icon LargeIcon { get; }
        DockingPosition DefaultDockingPosition { get; }
        DockingPosition PossibleDockingPositions { get; }
        bool CanExecuteStandardCommand(Guid commandGuid);
        void ExecuteStandardCommand(Guid commandGuid);
    }

    public interface IViewFactory
    {
        string Name { get; }
        string Description { get; }
        Icon SmallIcon { get; }
        Icon LargeIcon { get; }
        IView Create();
    }

    public interface IFrame
    {
        IView OpenView(Guid factoryGuid, string stInstancePath);
        IView ActiveView { get; set; }
    }
}

namespace PELTELOR.ElreVia.Core.OnlineHelp
{
    [AttributeUsage(AttributeTargets.Class)]
    public class AssociatedOnlineHelpTopicAttribute : Attribute
    {
        public AssociatedOnlineHelpTopicAttribute(string stTopic) { }
    }

    public interface IHasAssociatedOnlineHelpTopic
    {
        string GetOnlineHelpKeyword();
        string GetOnlineHelpUrl();
    }
}

namespace PELTELOR.ElreVia.Controls.Controls
{
    /// <summary>A group box whose header click collapses it to the header and expands it to ExpandedHeight.</summary>
    public class ExpandableGroupBox : GroupBox
    {
        private bool collapsed;
        public bool Collapsible { get; set; }
        public int ExpandedHeight { get; set; }
        public string HeaderTooltip { get; set; }
        public event EventHandler AfterExpand;
        public event EventHandler AfterCollapse;

        public bool Collapsed
        {
            get { return collapsed; }
            set
            {
                if (collapsed == value)
                    return;
                collapsed = value;
                if (collapsed)
                {
                    if (Height > Font.Height + 8) ExpandedHeight = Height;
                    Height = Font.Height + 8;
                    AfterCollapse?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    Height = ExpandedHeight;
                    AfterExpand?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (Collapsible && e.Y < Font.Height + 4)
                Collapsed = !Collapsed;
        }
    }

    public class TableColumnHeader : Component
    {
        public TableColumnHeader(IContainer container) { container?.Add(this); }
        public string Text { get; set; }
        public int Width { get; set; }
        public object Editor { get; set; }
        public object Renderer { get; set; }
        public object Sorter { get; set; }
        public object Value { get; set; }
    }

    /// <summary>A tab control with its tabs on the left; the selected tab gets a bar in MarkerColor.</summary>
    public class VerticalTabControl : TabControl
    {
        public Color MarkerColor { get; set; }

        public VerticalTabControl()
        {
            Alignment = TabAlignment.Left;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            Rectangle bounds = GetTabRect(e.Index);
            e.Graphics.FillRectangle(SystemBrushes.Control, bounds);
            if (e.Index == SelectedIndex)
                using (var marker = new SolidBrush(MarkerColor))
                    e.Graphics.FillRectangle(marker, bounds.X, bounds.Y, 4, bounds.Height);
            TextRenderer.DrawText(e.Graphics, TabPages[e.Index].Text, Font, bounds, SystemColors.ControlText,
                TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
        }
    }
}

namespace PELTELOR.ElreVia.PInvoke
{
    public static class User32
    {
        /// <summary>Windows waits here for the next window message; this stand-in yields the thread briefly.</summary>
        public static bool WaitMessage()
        {
            // Win32 WaitMessage blocks until a new message arrives in the thread's queue and can
            // report failure. This stub waits for no message at all: every call sleeps 10 ms and
            // returns true, so a loop that calls it polls about every 10 ms.
            System.Threading.Thread.Sleep(10);
            return true;
        }
    }
}

// Namespaces that the plug-in imports without using a type of them.
namespace PELTELOR.ElreVia.Core.CommandStateCache { internal static class NamespacePlaceholder { } }
namespace PELTELOR.ElreVia.Core.IO { internal static class NamespacePlaceholder { } }
namespace PELTELOR.ElreVia.Core.Licensing { internal static class NamespacePlaceholder { } }
namespace PELTELOR.ElreVia.Core.Make { internal static class NamespacePlaceholder { } }
namespace PELTELOR.ElreVia.Core.Object { internal static class NamespacePlaceholder { } }
namespace PELTELOR.ElreVia.Core.OptionStorage { internal static class NamespacePlaceholder { } }
namespace PELTELOR.ElreVia.Core.Preferences { internal static class NamespacePlaceholder { } }
namespace PELTELOR.ElreVia.Core.References { internal static class NamespacePlaceholder { } }
namespace PELTELOR.ElreVia.DeployTool { internal static class NamespacePlaceholder { } }
namespace PELTELOR.ElreVia.DeviceObject.Controllers { internal static class NamespacePlaceholder { } }
namespace PELTELOR.ElreVia.LogicObject { internal static class NamespacePlaceholder { } }
namespace PELTELOR.ElreVia.MessageStorage { internal static class NamespacePlaceholder { } }
namespace PELTELOR.ElreVia.OptionStorage { internal static class NamespacePlaceholder { } }
namespace PELTELOR.ElreVia.PlcServer.Management { internal static class NamespacePlaceholder { } }
namespace PELTELOR.ElreVia.TargetSettings { internal static class NamespacePlaceholder { } }
namespace PELTELOR.ElreVia.Utilities { internal static class NamespacePlaceholder { } }
namespace PELTELOR.ElreVia.Controls { internal static class NamespacePlaceholder { } }
namespace PELTELOR.ElreVia.DeviceCommunicationEditor { internal static class NamespacePlaceholder { } }
