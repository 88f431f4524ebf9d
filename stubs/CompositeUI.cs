// Stand-in for the Composite UI application block (Microsoft.Practices.CompositeUI and ObjectBuilder):
// work items, building objects from attributes, the event broker, commands, workspaces and state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.Services;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;

namespace Microsoft.Practices.CompositeUI
{
    public class WorkItem
    {
        public WorkItem()
        {
            Services = new ServiceCollection(this);
            WorkItems = new ManagedObjectCollection<WorkItem>(this);
            Items = new ManagedObjectCollection<object>(this);
            SmartParts = new ManagedObjectCollection<object>(this);
            Workspaces = new WorkspaceCollection(this);
            Commands = new CommandCollection();
        }

        public string ID { get; set; } = Guid.NewGuid().ToString();
        public WorkItem Parent { get; internal set; }
        public ServiceCollection Services { get; }
        public ManagedObjectCollection<WorkItem> WorkItems { get; }
        public ManagedObjectCollection<object> Items { get; }
        public ManagedObjectCollection<object> SmartParts { get; }
        public WorkspaceCollection Workspaces { get; }
        public CommandCollection Commands { get; }
        public State State { get; private set; } = new State();

        /// <summary>Restores the state saved under ID.</summary>
        public void Load()
        {
            IStatePersistenceService svc = Services.Get<IStatePersistenceService>();
            if (svc != null && svc.Contains(ID))
                State = svc.Load(ID);
        }

        public void Save()
        {
            State.ID = ID;
            Services.Get<IStatePersistenceService>()?.Save(State);
        }

        public void Terminate()
        {
            foreach (WorkItem child in WorkItems.ToList())
                child.Terminate();
            foreach (object part in SmartParts.ToList())
                (part as IDisposable)?.Dispose();
            foreach (object item in Items.ToList().Concat(SmartParts.ToList()).Concat(Services.Local))
                Builder.TearDown(this, item);
            Parent?.WorkItems.Remove(this);
        }

        internal bool IsWithin(WorkItem ancestor)
        {
            for (WorkItem wi = this; wi != null; wi = wi.Parent)
                if (wi == ancestor)
                    return true;
            return false;
        }

        /// <summary>Called once the item is built and joined to its parent.</summary>
        protected virtual void OnInitialized()
        {
        }

        internal void Initialize()
        {
            OnInitialized();
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public class ServiceDependencyAttribute : Attribute
    {
    }

    public abstract class ModuleInit
    {
        public virtual void Load()
        {
        }
    }

    public class ServiceCollection
    {
        private readonly WorkItem _workItem;
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        internal ServiceCollection(WorkItem workItem)
        {
            _workItem = workItem;
        }

        internal IEnumerable<object> Local => _services.Values.ToList();

        public T Get<T>()
        {
            return (T)Get(typeof(T));
        }

        public object Get(Type type)
        {
            object service;
            if (_services.TryGetValue(type, out service))
                return service;
            return _workItem.Parent?.Services.Get(type);
        }

        public void Add<T>(T service)
        {
            // A second Add for the same type silently replaces the first here, whereas the
            // Composite UI ServiceCollection rejects a duplicate service type with an
            // ArgumentException.
            _services[typeof(T)] = service;
        }

        public TImpl AddNew<TImpl, TService>() where TImpl : TService
        {
            TImpl service = (TImpl)Builder.Build(_workItem, typeof(TImpl));
            Add<TService>(service);
            return service;
        }
    }

    public class ManagedObjectCollection<TItem> : IEnumerable<TItem>
    {
        private readonly WorkItem _workItem;
        private readonly List<TItem> _items = new List<TItem>();

        internal ManagedObjectCollection(WorkItem workItem)
        {
            _workItem = workItem;
        }

        public T AddNew<T>() where T : TItem
        {
            T item;
            WorkItem child = typeof(WorkItem).IsAssignableFrom(typeof(T)) ? (WorkItem)Activator.CreateInstance(typeof(T)) : null;
            if (child != null)
            {
                child.Parent = _workItem;
                item = (T)(object)child;
                Builder.BuildUp(child, child);
            }
            else
            {
                item = (T)Builder.Build(_workItem, typeof(T));
            }
            Join(item);
            child?.Initialize();
            return item;
        }

        /// <summary>Builds up an existing object in this item and keeps it.</summary>
        public void Add(TItem item)
        {
            Builder.BuildUp(_workItem, item);
            Join(item);
        }

        public void Remove(TItem item)
        {
            if (!_items.Remove(item))
                return;
            Builder.TearDown(item is WorkItem ? (WorkItem)(object)item : _workItem, item);
            Control control = item as Control;
            if (control != null)
                foreach (Control ws in Nested(control).Where(c => c is IWorkspace))
                    _workItem.Workspaces.Remove(ws.Name);
        }

        private void Join(TItem item)
        {
            _items.Add(item);
            Control control = item as Control;
            if (control == null)
                return;
            foreach (Control ws in Nested(control).Where(c => c is IWorkspace))
                _workItem.Workspaces.Add((IWorkspace)ws, ws.Name);
            control.Disposed += delegate { Remove(item); };
        }

        private static IEnumerable<Control> Nested(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control grandChild in Nested(child))
                    yield return grandChild;
            }
        }

        public IEnumerator<TItem> GetEnumerator()
        {
            return _items.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class WorkspaceCollection
    {
        private readonly WorkItem _workItem;
        private readonly Dictionary<string, IWorkspace> _workspaces = new Dictionary<string, IWorkspace>();

        internal WorkspaceCollection(WorkItem workItem)
        {
            _workItem = workItem;
        }

        public IWorkspace this[string name]
        {
            get
            {
                IWorkspace ws;
                if (_workspaces.TryGetValue(name, out ws))
                    return ws;
                return _workItem.Parent?.Workspaces[name];
            }
        }

        public IEnumerable<IWorkspace> Local => _workspaces.Values.ToList();

        public void Add(IWorkspace workspace, string name)
        {
            _workspaces[name] = workspace;
        }

        internal void Remove(string name)
        {
            _workspaces.Remove(name);
        }
    }

    public class CommandCollection
    {
        private readonly Dictionary<string, Command> _commands = new Dictionary<string, Command>();

        public Command this[string name]
        {
            get
            {
                Command command;
                if (!_commands.TryGetValue(name, out command))
                    _commands[name] = command = new Command(name);
                return command;
            }
        }
    }

    [Serializable]
    public class State
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public string ID { get; set; }

        public object this[string key]
        {
            get
            {
                object value;
                return _values.TryGetValue(key, out value) ? value : null;
            }
            set { _values[key] = value; }
        }
    }

    /// <summary>Builds objects in a work item from their attributes, and tears their wiring down.</summary>
    internal static class Builder
    {
        private const BindingFlags Members = BindingFlags.Public | BindingFlags.Instance;

        public static object Build(WorkItem workItem, Type type)
        {
            ConstructorInfo ctor = type.GetConstructors().FirstOrDefault(c => c.IsDefined(typeof(InjectionConstructorAttribute), false))
                ?? type.GetConstructor(Type.EmptyTypes);
            object[] args = ctor.GetParameters().Select(p => Dependency(workItem, p.ParameterType)).ToArray();
            object obj = ctor.Invoke(args);
            BuildUp(workItem, obj);
            return obj;
        }

        public static void BuildUp(WorkItem workItem, object obj)
        {
            Type type = obj.GetType();
            foreach (PropertyInfo prop in type.GetProperties(Members).Where(p => p.CanWrite))
            {
                if (prop.IsDefined(typeof(ServiceDependencyAttribute), true))
                    prop.SetValue(obj, Dependency(workItem, prop.PropertyType), null);
                else if (prop.IsDefined(typeof(CreateNewAttribute), true))
                    prop.SetValue(obj, Build(workItem, prop.PropertyType), null);
            }
            foreach (EventInfo evt in type.GetEvents(Members))
                foreach (EventPublicationAttribute pub in evt.GetCustomAttributes(typeof(EventPublicationAttribute), true))
                    Broker.AddPublication(workItem, obj, evt, pub);
            foreach (MethodInfo method in type.GetMethods(Members))
            {
                foreach (EventSubscriptionAttribute sub in method.GetCustomAttributes(typeof(EventSubscriptionAttribute), true))
                    Broker.AddSubscription(workItem, obj, method, sub);
                foreach (CommandHandlerAttribute handler in method.GetCustomAttributes(typeof(CommandHandlerAttribute), true))
                    workItem.Commands[handler.CommandName].ExecuteAction += (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), obj, method);
            }
        }

        public static void TearDown(WorkItem workItem, object obj)
        {
            Broker.Remove(obj);
            foreach (MethodInfo method in obj.GetType().GetMethods(Members))
                foreach (CommandHandlerAttribute handler in method.GetCustomAttributes(typeof(CommandHandlerAttribute), true))
                    workItem.Commands[handler.CommandName].ExecuteAction -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), obj, method);
        }

        private static object Dependency(WorkItem workItem, Type type)
        {
            // A service that is not registered anywhere up the parent chain gives null here,
            // whereas in Composite UI a required service dependency that finds nothing fails the
            // build with a ServiceMissingException.
            return typeof(WorkItem).IsAssignableFrom(type) ? workItem : workItem.Services.Get(type);
        }
    }

    /// <summary>Joins published events to subscriber methods by topic name.</summary>
    internal static class Broker
    {
        private class Subscription
        {
            public WorkItem WorkItem;
            public object Target;
            public MethodInfo Method;
            public SynchronizationContext Context;
            public int ThreadId;
        }

        private class Publication
        {
            public WorkItem WorkItem;
            public object Source;
            public EventInfo Event;
            public Delegate Handler;
            public string Topic;
            public PublicationScope Scope;

            public void Fire(object sender, EventArgs e)
            {
                Broker.Fire(this, sender, e);
            }
        }

        private static readonly List<Publication> _publications = new List<Publication>();
        private static readonly Dictionary<string, List<Subscription>> _byTopic = new Dictionary<string, List<Subscription>>();

        public static void AddPublication(WorkItem workItem, object source, EventInfo evt, EventPublicationAttribute attr)
        {
            Publication pub = new Publication { WorkItem = workItem, Source = source, Event = evt, Topic = attr.Topic, Scope = attr.Scope };
            pub.Handler = Delegate.CreateDelegate(evt.EventHandlerType, pub, typeof(Publication).GetMethod("Fire"));
            evt.AddEventHandler(source, pub.Handler);
            lock (_publications)
                _publications.Add(pub);
        }

        public static void AddSubscription(WorkItem workItem, object target, MethodInfo method, EventSubscriptionAttribute attr)
        {
            Subscription sub = new Subscription { WorkItem = workItem, Target = target, Method = method, ThreadId = Thread.CurrentThread.ManagedThreadId };
            if (attr.Thread == ThreadOption.UserInterface)
                sub.Context = SynchronizationContext.Current;
            lock (_byTopic)
            {
                if (!_byTopic.ContainsKey(attr.Topic))
                    _byTopic[attr.Topic] = new List<Subscription>();
                _byTopic[attr.Topic].Add(sub);
            }
        }

        public static void Remove(object obj)
        {
            lock (_publications)
                foreach (Publication pub in _publications.Where(p => p.Source == obj).ToList())
                {
                    pub.Event.RemoveEventHandler(obj, pub.Handler);
                    _publications.Remove(pub);
                }
            lock (_byTopic)
                foreach (List<Subscription> subs in _byTopic.Values)
                    subs.RemoveAll(s => s.Target == obj);
        }

        private static void Fire(Publication pub, object sender, EventArgs e)
        {
            List<Subscription> subs;
            lock (_byTopic)
            {
                if (!_byTopic.TryGetValue(pub.Topic, out subs))
                    return;
                subs = subs.Where(s => pub.Scope == PublicationScope.Global
                    || s.WorkItem == pub.WorkItem
                    || (pub.Scope == PublicationScope.Descendants && s.WorkItem.IsWithin(pub.WorkItem))).ToList();
            }
            foreach (Subscription sub in subs)
            {
                object[] args = { sender, e };
                if (sub.Context != null && Thread.CurrentThread.ManagedThreadId != sub.ThreadId)
                    sub.Context.Post(delegate { Invoke(sub, args); }, null);
                else
                    Invoke(sub, args);
            }
        }

        private static void Invoke(Subscription sub, object[] args)
        {
            try
            {
                sub.Method.Invoke(sub.Target, args);
            }
            catch (TargetInvocationException ex)
            {
                // The first subscriber that throws stops the remaining ones, and its exception
                // surfaces unwrapped, whereas the Composite UI event broker calls every subscriber
                // and then throws one EventTopicException holding the failures.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }
    }
}

namespace Microsoft.Practices.CompositeUI.Commands
{
    public enum CommandStatus { Enabled, Disabled, Unavailable }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class CommandHandlerAttribute : Attribute
    {
        public CommandHandlerAttribute(string commandName)
        {
            CommandName = commandName;
        }

        public string CommandName { get; }
    }

    public class Command
    {
        private CommandStatus _status = CommandStatus.Enabled;

        public Command(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public event EventHandler ExecuteAction;

        /// <summary>Raised when Status changes.</summary>
        public event EventHandler Changed;

        public CommandStatus Status
        {
            get { return _status; }
            set
            {
                if (_status == value)
                    return;
                _status = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Execute()
        {
            if (_status == CommandStatus.Enabled)
                ExecuteAction?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The invoker's event runs this command, and the invoker follows its status.</summary>
        public void AddInvoker(object invoker, string eventName)
        {
            EventInfo evt = invoker.GetType().GetEvent(eventName);
            evt.AddEventHandler(invoker, new EventHandler(delegate { Execute(); }));
            Action follow = delegate
            {
                ToolStripItem item = invoker as ToolStripItem;
                Control control = invoker as Control;
                if (item != null)
                {
                    item.Enabled = _status == CommandStatus.Enabled;
                    item.Visible = _status != CommandStatus.Unavailable;
                }
                else if (control != null)
                {
                    control.Enabled = _status == CommandStatus.Enabled;
                    control.Visible = _status != CommandStatus.Unavailable;
                }
            };
            EventHandler onChanged = delegate { follow(); };
            follow();
            Changed += onChanged;
            System.ComponentModel.Component component = invoker as System.ComponentModel.Component;
            if (component != null)
                component.Disposed += delegate { Changed -= onChanged; };
        }
    }
}

namespace Microsoft.Practices.CompositeUI.EventBroker
{
    public enum PublicationScope { Global, WorkItem, Descendants }

    public enum ThreadOption { Publisher, UserInterface }

    [AttributeUsage(AttributeTargets.Event)]
    public class EventPublicationAttribute : Attribute
    {
        public EventPublicationAttribute(string topic, PublicationScope scope)
        {
            Topic = topic;
            Scope = scope;
        }

        public string Topic { get; }
        public PublicationScope Scope { get; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class EventSubscriptionAttribute : Attribute
    {
        public EventSubscriptionAttribute(string topic)
        {
            Topic = topic;
        }

        public EventSubscriptionAttribute(string topic, ThreadOption thread) : this(topic)
        {
            Thread = thread;
        }

        public string Topic { get; }
        public ThreadOption Thread { get; set; }
    }
}

namespace Microsoft.Practices.CompositeUI.SmartParts
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SmartPartAttribute : Attribute
    {
    }

    public interface IWorkspace
    {
        void Show(object smartPart);
        void Close(object smartPart);
    }
}

namespace Microsoft.Practices.CompositeUI.WinForms
{
    /// <summary>Shows the last smart part shown in it, filling the workspace.</summary>
    public class DeckWorkspace : Control, IWorkspace
    {
        public void Show(object smartPart)
        {
            Control control = (Control)smartPart;
            control.Dock = DockStyle.Fill;
            if (!Controls.Contains(control))
                Controls.Add(control);
            control.BringToFront();
        }

        public void Close(object smartPart)
        {
            Control control = smartPart as Control;
            if (control != null && Controls.Contains(control))
                Controls.Remove(control);
        }
    }
}

namespace Microsoft.Practices.CompositeUI.Services
{
    public interface IStatePersistenceService
    {
        bool Contains(string id);
        State Load(string id);
        void Save(State state);
    }
}

namespace Microsoft.Practices.ObjectBuilder
{
    [AttributeUsage(AttributeTargets.Constructor)]
    public class InjectionConstructorAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class CreateNewAttribute : Attribute
    {
    }
}
