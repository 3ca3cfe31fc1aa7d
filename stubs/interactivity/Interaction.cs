// Stand-in for System.Windows.Interactivity (a behaviours library the package registry here does not serve):
// behaviours and trigger actions that attach to an element, the attached collections Interaction.Behaviors
// and Interaction.Triggers that XAML fills, and an EventTrigger that invokes its actions when an event of
// the element is raised. Only what 006 and its pages use.
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    /// <summary>An object that attaches to one element.</summary>
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }

        void Attach(DependencyObject dependencyObject);

        void Detach();
    }

    /// <summary>Base of behaviours, trigger actions and triggers: attaches to an element of a given type.</summary>
    public abstract class AttachedObject : Animatable, IAttachedObject
    {
        private readonly Type associatedType;
        private DependencyObject associatedObject;

        internal AttachedObject(Type associatedType)
        {
            this.associatedType = associatedType;
        }

        protected DependencyObject AssociatedObject
        {
            get { return associatedObject; }
        }

        DependencyObject IAttachedObject.AssociatedObject
        {
            get { return associatedObject; }
        }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == associatedObject)
            {
                return;
            }
            if (associatedObject != null)
            {
                throw new InvalidOperationException(GetType().Name + " is already attached.");
            }
            if (dependencyObject != null && !associatedType.IsInstanceOfType(dependencyObject))
            {
                throw new InvalidOperationException(GetType().Name + " cannot attach to " + dependencyObject.GetType().Name + ".");
            }
            associatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            associatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    /// <summary>A behaviour: adds function to the element it is attached to.</summary>
    public abstract class Behavior : AttachedObject
    {
        internal Behavior(Type associatedType)
            : base(associatedType)
        {
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior()
            : base(typeof(T))
        {
        }

        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }

    /// <summary>An action that a trigger invokes.</summary>
    public abstract class TriggerAction : AttachedObject
    {
        internal TriggerAction(Type associatedType)
            : base(associatedType)
        {
        }

        internal void CallInvoke(object parameter)
        {
            Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected TriggerAction()
            : base(typeof(T))
        {
        }

        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }

    /// <summary>A trigger: invokes its actions, which attach to the trigger's element.</summary>
    [ContentProperty("Actions")]
    public abstract class TriggerBase : AttachedObject
    {
        internal TriggerBase()
            : base(typeof(DependencyObject))
        {
            Actions = new TriggerActionCollection();
        }

        public TriggerActionCollection Actions { get; private set; }

        protected void InvokeActions(object parameter)
        {
            foreach (TriggerAction action in Actions)
            {
                action.CallInvoke(parameter);
            }
        }

        protected override void OnAttached()
        {
            Actions.Attach(AssociatedObject);
        }

        protected override void OnDetaching()
        {
            Actions.Detach();
        }
    }

    /// <summary>Invokes its actions, with the event's arguments, when the element raises the named event (Loaded by default).</summary>
    public class EventTrigger : TriggerBase
    {
        private Delegate handler;

        public EventTrigger()
        {
            EventName = "Loaded";
        }

        public EventTrigger(string eventName)
        {
            EventName = eventName;
        }

        public string EventName { get; set; }

        protected override void OnAttached()
        {
            base.OnAttached();
            EventInfo eventInfo = AssociatedObject.GetType().GetEvent(EventName);
            if (eventInfo == null)
            {
                throw new ArgumentException(AssociatedObject.GetType().Name + " has no event " + EventName + ".");
            }
            MethodInfo method = typeof(EventTrigger).GetMethod("OnEvent", BindingFlags.NonPublic | BindingFlags.Instance);
            handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, method);
            eventInfo.AddEventHandler(AssociatedObject, handler);
        }

        protected override void OnDetaching()
        {
            if (handler != null)
            {
                AssociatedObject.GetType().GetEvent(EventName).RemoveEventHandler(AssociatedObject, handler);
                handler = null;
            }
            base.OnDetaching();
        }

        private void OnEvent(object sender, EventArgs e)
        {
            InvokeActions(e);
        }
    }

    /// <summary>A collection whose items attach to the collection's element.</summary>
    public class AttachableCollection<T> : Collection<T> where T : IAttachedObject
    {
        private DependencyObject owner;

        internal void Attach(DependencyObject dependencyObject)
        {
            owner = dependencyObject;
            foreach (T item in this)
            {
                item.Attach(owner);
            }
        }

        internal void Detach()
        {
            foreach (T item in this)
            {
                item.Detach();
            }
            owner = null;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (owner != null)
            {
                item.Attach(owner);
            }
        }

        protected override void SetItem(int index, T item)
        {
            if (owner != null)
            {
                this[index].Detach();
            }
            base.SetItem(index, item);
            if (owner != null)
            {
                item.Attach(owner);
            }
        }

        protected override void RemoveItem(int index)
        {
            if (owner != null)
            {
                this[index].Detach();
            }
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            if (owner != null)
            {
                foreach (T item in this)
                {
                    item.Detach();
                }
            }
            base.ClearItems();
        }
    }

    public sealed class BehaviorCollection : AttachableCollection<Behavior>
    {
    }

    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
    }

    public class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
    }

    /// <summary>The attached collections Interaction.Behaviors and Interaction.Triggers of an element.</summary>
    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            BehaviorCollection behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                behaviors.Attach(obj);
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            TriggerCollection triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection();
                triggers.Attach(obj);
                obj.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }
    }
}
