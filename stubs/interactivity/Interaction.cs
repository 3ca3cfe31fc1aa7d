// Stand-in for System.Windows.Interactivity (a behaviours library the package registry here does not serve):
// behaviours and trigger actions that attach to an element, the attached collections Interaction.Behaviors
// and Interaction.Triggers that XAML fills, and an EventTrigger that invokes its actions when an event of
// the element is raised. Only what 006 and its pages use (the event triggers of the file, parameter and tools
// pages).
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    /// <summary>Base of behaviours, trigger actions and triggers: attaches to an element of a given type.</summary>
    public abstract class AttachedObject : Animatable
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
        private static readonly DependencyPropertyKey ActionsPropertyKey =
            DependencyProperty.RegisterReadOnly("Actions", typeof(TriggerActionCollection), typeof(TriggerBase), new PropertyMetadata());

        public static readonly DependencyProperty ActionsProperty = ActionsPropertyKey.DependencyProperty;

        internal TriggerBase()
            : base(typeof(DependencyObject))
        {
            SetValue(ActionsPropertyKey, new TriggerActionCollection());
        }

        public TriggerActionCollection Actions
        {
            get { return (TriggerActionCollection)GetValue(ActionsProperty); }
        }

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

    /// <summary>
    /// A collection whose items attach to the collection's element. It is a freezable collection held in an
    /// attached property of the element, so bindings in its items see the element's data context.
    /// </summary>
    public abstract class AttachableCollection<T> : FreezableCollection<T> where T : AttachedObject
    {
        private readonly List<T> attached = new List<T>();
        private DependencyObject owner;

        internal AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        internal void Attach(DependencyObject dependencyObject)
        {
            owner = dependencyObject;
            foreach (T item in this)
            {
                AttachItem(item);
            }
        }

        internal void Detach()
        {
            foreach (T item in attached.ToArray())
            {
                DetachItem(item);
            }
            owner = null;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // On a reset the old items are not in the event's arguments: detach what is attached and gone
            foreach (T item in attached.Where(d => !Contains(d)).ToArray())
            {
                DetachItem(item);
            }
            foreach (T item in this.Where(d => !attached.Contains(d)).ToArray())
            {
                AttachItem(item);
            }
        }

        private void AttachItem(T item)
        {
            if (owner != null && !attached.Contains(item))
            {
                item.Attach(owner);
                attached.Add(item);
            }
        }

        private void DetachItem(T item)
        {
            item.Detach();
            attached.Remove(item);
        }
    }

    public sealed class BehaviorCollection : AttachableCollection<Behavior>
    {
        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection();
        }
    }

    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
        protected override Freezable CreateInstanceCore()
        {
            return new TriggerCollection();
        }
    }

    public class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
        protected override Freezable CreateInstanceCore()
        {
            return new TriggerActionCollection();
        }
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
