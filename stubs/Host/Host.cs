// Stand-in for the host IDE: it loads a plug-in assembly, registers its components by their
// [TypeGuid], runs commands by their batch words, opens views in a window, prints the message
// storage on standard output, keeps options in memory, serves the options dialog command and
// holds a plain primary project (a device with target settings and a task configuration).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.TaskConfig;

namespace PELTELOR.ElreVia.Host
{
    public static class Host
    {
        public static readonly Guid OptionsCommandGuid = new Guid("{3E80809E-1BBE-4f49-8667-74991E16FE82}");

        public static MessageStorage Messages { get; } = new MessageStorage();
        public static OptionStorage Options { get; } = new OptionStorage();
        public static ObjectManager Objects { get; } = new ObjectManager();
        public static TargetSettingsManager TargetSettings { get; } = new TargetSettingsManager();
        // Last: its project stores its objects and settings in the services above.
        public static Engine Engine { get; } = new Engine();

        /// <summary>Every component of the loaded plug-in, by its TypeGuid.</summary>
        public static Dictionary<Guid, object> Components { get; } = new Dictionary<Guid, object>();

        public static object GetService(Type type)
        {
            if (type == typeof(IEngine)) return Engine;
            if (type == typeof(IMessageStorage)) return Messages;
            if (type == typeof(IOptionStorage)) return Options;
            if (type == typeof(IObjectManager13)) return Objects;
            if (type == typeof(ITargetSettingsManager2)) return TargetSettings;
            return null;
        }

        /// <summary>Creates one instance of each class of the plug-in that carries a [TypeGuid].</summary>
        public static void Load(Assembly plugIn)
        {
            foreach (Type type in plugIn.GetTypes())
            {
                var typeGuid = type.GetCustomAttribute<TypeGuidAttribute>(false);
                if (typeGuid == null || type.IsAbstract || Components.ContainsKey(typeGuid.Guid))
                    continue;
                if (typeof(ICommand).IsAssignableFrom(type) || typeof(IViewFactory).IsAssignableFrom(type) || typeof(IOptionEditor).IsAssignableFrom(type)
                    || typeof(ICommandCategory).IsAssignableFrom(type) || typeof(IMessageCategory).IsAssignableFrom(type)
                    || typeof(ITargetSettingsUser).IsAssignableFrom(type) || typeof(ICustomDeviceIdentificationActivator).IsAssignableFrom(type))
                    Components[typeGuid.Guid] = Activator.CreateInstance(type, true);
            }
            Components[OptionsCommandGuid] = new OptionsCommand();
        }

        public static IEnumerable<T> Get<T>() { return Components.Values.OfType<T>(); }

        /// <summary>Runs the command whose batch words start the given words; it gets the whole word list.</summary>
        public static ICommand RunBatch(params string[] words)
        {
            ICommand command = Get<ICommand>().Where(c => c.BatchCommand != null && c.BatchCommand.Length <= words.Length
                    && c.BatchCommand.SequenceEqual(words.Take(c.BatchCommand.Length), StringComparer.OrdinalIgnoreCase))
                .OrderByDescending(c => c.BatchCommand.Length).FirstOrDefault();
            if (command == null)
                throw new ArgumentException("No command for the batch words: " + string.Join(" ", words));
            command.ExecuteBatch(words);
            return command;
        }
    }

    public class Engine : IEngine
    {
        public Frame MainFrame { get; } = new Frame();
        public IFrame Frame { get { return MainFrame; } }
        public ProjectManager ProjectManager { get; } = new ProjectManager();
        public IProjectManager Projects { get { return ProjectManager; } }
        public ICommandManager CommandManager { get; } = new CommandManager();
        public IProgressCallback StartLengthyOperation() { return new ProgressCallback(); }
    }

    public class CommandManager : ICommandManager
    {
        public ICommand GetCommand(Guid commandGuid)
        {
            object command;
            return Host.Components.TryGetValue(commandGuid, out command) ? command as ICommand : null;
        }
    }

    /// <summary>Shows a lengthy operation's steps on standard output.</summary>
    public class ProgressCallback : IProgressCallback
    {
        public bool Abortable { set { } }
        public bool Aborting { get { return false; } }
        public void NextTask(string stTask, int nTotalSteps, string stUnit) { Console.WriteLine("[Progress] " + stTask); }
        public void TaskProgress(string stText) { Console.WriteLine("[Progress]   " + stText); }
        public void Finish() { Console.WriteLine("[Progress] done"); }
    }

    /// <summary>The main window: each opened view becomes a tab page of it.</summary>
    public class Frame : IFrame
    {
        public Form Window { get; } = new Form { Text = "Host", Size = new Size(1200, 850) };
        private readonly TabControl documents = new TabControl { Dock = DockStyle.Fill };
        public List<IView> Views { get; } = new List<IView>();
        public IView ActiveView { get; set; }

        public Frame()
        {
            Window.Controls.Add(documents);
        }

        public IView OpenView(Guid factoryGuid, string stInstancePath)
        {
            object factory;
            if (!Host.Components.TryGetValue(factoryGuid, out factory) || !(factory is IViewFactory))
                throw new ArgumentException("No view factory " + factoryGuid);
            IView view = ((IViewFactory)factory).Create();
            var page = new TabPage(view.Caption ?? ((IViewFactory)factory).Name);
            view.Control.Dock = DockStyle.Fill;
            page.Controls.Add(view.Control);
            documents.TabPages.Add(page);
            documents.SelectedTab = page;
            Views.Add(view);
            ActiveView = view;
            if (!Window.Visible)
                Window.Show();
            return view;
        }
    }

    /// <summary>Keeps the messages of each category and prints each on standard output.</summary>
    public class MessageStorage : IMessageStorage
    {
        public List<IMessage> Messages { get; } = new List<IMessage>();

        public void ClearMessages(IMessageCategory category) { lock (Messages) Messages.Clear(); }

        public void AddMessage(IMessageCategory category, IMessage message)
        {
            lock (Messages) Messages.Add(message);
            Console.WriteLine("[" + message.Severity + "] " + message.Text);
        }
    }

    /// <summary>Options kept in memory; a key path always gives the same key object.</summary>
    public class OptionStorage : IOptionStorage
    {
        private readonly Dictionary<OptionRoot, OptionKey> roots = new Dictionary<OptionRoot, OptionKey>();
        public event OptionEventHandler OptionChanged;

        public IOptionKey GetRootKey(OptionRoot root)
        {
            lock (roots)
            {
                OptionKey key;
                if (!roots.TryGetValue(root, out key))
                    roots[root] = key = new OptionKey(this);
                return key;
            }
        }

        internal void RaiseChanged(OptionKey key) { OptionChanged?.Invoke(this, new OptionEventArgs(key)); }

        public void Clear() { lock (roots) roots.Clear(); }
    }

    public class OptionKey : IOptionKey
    {
        private readonly OptionStorage storage;
        private readonly Dictionary<string, OptionKey> subKeys = new Dictionary<string, OptionKey>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal OptionKey(OptionStorage storage) { this.storage = storage; }

        public IOptionKey CreateSubKey(string stName)
        {
            lock (subKeys)
            {
                OptionKey key;
                if (!subKeys.TryGetValue(stName, out key))
                    subKeys[stName] = key = new OptionKey(storage);
                return key;
            }
        }

        public bool HasValue(string stValueName, Type valueType)
        {
            object value;
            lock (values)
                return values.TryGetValue(stValueName, out value) && value != null && valueType.IsInstanceOfType(value);
        }

        public object this[string stValueName]
        {
            get { object value; lock (values) return values.TryGetValue(stValueName, out value) ? value : null; }
            set { lock (values) values[stValueName] = value; storage.RaiseChanged(this); }
        }
    }

    /// <summary>The host's options dialog: one tab page per option editor; OK saves each page.</summary>
    public class OptionsCommand : IStandardCommand
    {
        public Guid Category { get { return Guid.Empty; } }
        public string Name { get { return "Options"; } }
        public string Description { get { return Name; } }
        public string ToolTipText { get { return Name; } }
        public Icon SmallIcon { get { return null; } }
        public Icon LargeIcon { get { return null; } }
        public bool Enabled { get { return true; } }
        public string[] BatchCommand { get { return new[] { "options" }; } }
        public void AddedToUI() { }
        public void RemovedFromUI() { }
        public bool IsVisible(bool bContextMenu) { return !bContextMenu; }
        public string[] CreateBatchArguments() { return new string[0]; }

        /// <summary>Set by a caller that answers the dialog itself instead of a user (it gets the open dialog).</summary>
        public static Action<Form> Answer;

        public void ExecuteBatch(string[] arguments)
        {
            using (var dialog = new Form { Text = "Options", Size = new Size(700, 500), StartPosition = FormStartPosition.CenterScreen })
            {
                var pages = new TabControl { Dock = DockStyle.Fill };
                var editors = new List<KeyValuePair<IOptionEditor, Control>>();
                foreach (var entry in Host.Components.Where(c => c.Value is IOptionEditor))
                {
                    var editor = (IOptionEditor)entry.Value;
                    Control control = editor.CreateControl();
                    control.Dock = DockStyle.Fill;
                    var page = new TabPage(editor.Name) { Tag = entry.Key };
                    page.Controls.Add(control);
                    pages.TabPages.Add(page);
                    editors.Add(new KeyValuePair<IOptionEditor, Control>(editor, control));
                    if (arguments.Length > 0 && new Guid(arguments[0]) == entry.Key)
                        pages.SelectedTab = page;
                }
                var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                buttons.Controls.AddRange(new Control[] { cancel, ok });
                dialog.Controls.Add(pages);
                dialog.Controls.Add(buttons);
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                if (Answer != null)
                    dialog.Shown += (s, e) => Answer(dialog);
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
                foreach (var editor in editors)
                {
                    string message = null;
                    Control failed = null;
                    if (!editor.Key.Save(editor.Value, ref message, ref failed))
                        Console.WriteLine("[Options] " + editor.Key.Name + ": " + message);
                }
            }
        }
    }

    #region The primary project

    public class ProjectManager : IProjectManager
    {
        public Project Project { get; } = new Project();
        public IProject PrimaryProject { get { return Project; } }
    }

    /// <summary>A plain project: one device object with a task configuration below it, which is the selected node.</summary>
    public class Project : IProject
    {
        public int Handle { get { return 1; } }
        public Guid DeviceGuid { get; } = Guid.NewGuid();
        public Guid TaskConfigGuid { get; } = Guid.NewGuid();
        public Guid ActiveApplication { get { return TaskConfigGuid; } }
        public List<ISVNode> Selection { get; } = new List<ISVNode>();
        public ISVNode[] SelectedSVNodes { get { return Selection.ToArray(); } }

        public Project()
        {
            Host.Objects.Store(Handle, new MetaObjectStub(DeviceGuid, Guid.Empty, typeof(DeviceObject)), new DeviceObject(new DeviceIdentification(4102, "0000 0010")));
            Host.Objects.Store(Handle, new MetaObjectStub(TaskConfigGuid, DeviceGuid, typeof(TaskConfigObject)), new TaskConfigObject());
            Selection.Add(new SVNode(Handle, TaskConfigGuid));
            var settings = new TargetSettings();
            settings.Values["runtimesl"] = new Dictionary<string, object> { { "enable_externaleventtask", true } };
            Host.TargetSettings.ById["4102/0000 0010"] = settings;
        }
    }

    public class SVNode : ISVNode
    {
        private readonly int handle;
        private readonly Guid objectGuid;
        public SVNode(int handle, Guid objectGuid) { this.handle = handle; this.objectGuid = objectGuid; }
        public IMetaObjectStub GetMetaObjectStub() { return Host.Objects.GetMetaObjectStub(handle, objectGuid); }
    }

    public class DeviceIdentification : IDeviceIdentification
    {
        public DeviceIdentification(int type, string id) { Type = type; Id = id; }
        public int Type { get; }
        public string Id { get; }
    }

    public class DeviceObject : IDeviceObject
    {
        public DeviceObject(IDeviceIdentification identification) { DeviceIdentification = identification; }
        public IDeviceIdentification DeviceIdentification { get; }
    }

    public class TaskConfigObject : ITaskConfigObject5
    {
        private readonly List<string> events = new List<string>();
        public string[] ExternalEvents { get { return events.ToArray(); } }
        public void AddExternalEvent(string stEventName) { events.Add(stEventName); }
        public void RemoveExternalEvent(string stEventName) { events.Remove(stEventName); }
        public TaskConfigObject Clone() { var copy = new TaskConfigObject(); copy.events.AddRange(events); return copy; }
    }

    public class MetaObjectStub : IMetaObjectStub
    {
        public MetaObjectStub(Guid objectGuid, Guid parentObjectGuid, Type objectType)
        {
            ObjectGuid = objectGuid; ParentObjectGuid = parentObjectGuid; ObjectType = objectType;
        }
        public Guid ObjectGuid { get; }
        public Guid ParentObjectGuid { get; }
        public Type ObjectType { get; }
    }

    public class MetaObject : IMetaObject
    {
        public MetaObject(Guid objectGuid, IObject obj) { ObjectGuid = objectGuid; Object = obj; }
        public Guid ObjectGuid { get; }
        public IObject Object { get; }
    }

    /// <summary>Objects by project and guid. Modifying works on a copy that SetObject stores when committed.</summary>
    public class ObjectManager : IObjectManager13
    {
        private readonly Dictionary<Tuple<int, Guid>, Tuple<IMetaObjectStub, IObject>> objects = new Dictionary<Tuple<int, Guid>, Tuple<IMetaObjectStub, IObject>>();
        private readonly Dictionary<IMetaObject, int> modifying = new Dictionary<IMetaObject, int>();

        public void Store(int handle, IMetaObjectStub stub, IObject obj) { objects[Tuple.Create(handle, stub.ObjectGuid)] = Tuple.Create(stub, obj); }

        public bool ExistsObject(int nProjectHandle, Guid objectGuid) { return objects.ContainsKey(Tuple.Create(nProjectHandle, objectGuid)); }

        public IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid objectGuid)
        {
            Tuple<IMetaObjectStub, IObject> entry;
            return objects.TryGetValue(Tuple.Create(nProjectHandle, objectGuid), out entry) ? entry.Item1 : null;
        }

        public IMetaObject GetObjectToRead(int nProjectHandle, Guid objectGuid)
        {
            Tuple<IMetaObjectStub, IObject> entry;
            return objects.TryGetValue(Tuple.Create(nProjectHandle, objectGuid), out entry) ? new MetaObject(objectGuid, entry.Item2) : null;
        }

        public IMetaObject GetObjectToModify(int nProjectHandle, Guid objectGuid)
        {
            Tuple<IMetaObjectStub, IObject> entry;
            if (!objects.TryGetValue(Tuple.Create(nProjectHandle, objectGuid), out entry))
                return null;
            IObject copy = entry.Item2 is TaskConfigObject ? ((TaskConfigObject)entry.Item2).Clone() : entry.Item2;
            var metaObject = new MetaObject(objectGuid, copy);
            modifying[metaObject] = nProjectHandle;
            return metaObject;
        }

        public void SetObject(IMetaObject metaObject, bool bCommit, object tag)
        {
            int handle;
            if (!modifying.TryGetValue(metaObject, out handle))
                throw new InvalidOperationException("The object was not taken for modifying.");
            modifying.Remove(metaObject);
            if (bCommit)
            {
                var key = Tuple.Create(handle, ((MetaObject)metaObject).ObjectGuid);
                var before = objects[key].Item2 as TaskConfigObject;
                var after = metaObject.Object as TaskConfigObject;
                if (before != null && after != null)
                {
                    foreach (string name in after.ExternalEvents.Except(before.ExternalEvents))
                        Console.WriteLine("[Project] External event added: " + name);
                    foreach (string name in before.ExternalEvents.Except(after.ExternalEvents))
                        Console.WriteLine("[Project] External event removed: " + name);
                }
                objects[key] = Tuple.Create(objects[key].Item1, metaObject.Object);
            }
        }
    }

    /// <summary>Target settings by device identification; each section holds values by setting name.</summary>
    public class TargetSettingsManager : ITargetSettingsManager2, ITargetSettingsCollection
    {
        public Dictionary<string, TargetSettings> ById { get; } = new Dictionary<string, TargetSettings>();
        public ITargetSettingsCollection Settings { get { return this; } }

        public ITargetSettings GetTargetSettingsById(IDeviceIdentification deviceId)
        {
            TargetSettings settings;
            return deviceId != null && ById.TryGetValue(deviceId.Type + "/" + deviceId.Id, out settings) ? settings : null;
        }

        public IRegisteredTargetSetting RegisterSetting(string stPath, object defaultValue, string stDescription, string stAttributes)
        {
            return new RegisteredTargetSetting(stPath, defaultValue);
        }
    }

    public class TargetSettings : ITargetSettings, ITargetSettingsSections
    {
        public Dictionary<string, Dictionary<string, object>> Values { get; } = new Dictionary<string, Dictionary<string, object>>();
        public ITargetSettingsSections Sections { get { return this; } }
        public object this[string stSectionName]
        {
            get { Dictionary<string, object> section; return Values.TryGetValue(stSectionName, out section) ? section : null; }
        }
    }

    public class RegisteredTargetSetting : IRegisteredTargetSetting
    {
        private readonly string section, name;
        private readonly object defaultValue;

        public RegisteredTargetSetting(string path, object defaultValue)
        {
            int split = path.LastIndexOf('\\');
            section = path.Substring(0, split);
            name = path.Substring(split + 1);
            this.defaultValue = defaultValue;
        }

        public bool GetBoolValue(ITargetSettings settings)
        {
            var section = settings.Sections[this.section] as Dictionary<string, object>;
            object value;
            return Convert.ToBoolean(section != null && section.TryGetValue(name, out value) ? value : defaultValue);
        }
    }

    #endregion
}
