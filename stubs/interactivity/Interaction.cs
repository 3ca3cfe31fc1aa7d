// Stand-in for System.Windows.Interactivity (a behaviours library the package registry here does not serve):
// behaviours and trigger actions that attach to an element, and the attached collection Interaction.Behaviors
// that XAML fills. Only what 006 and its pages use.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    /// <summary>Base of behaviours and trigger actions: attaches to an element of a given type.</summary>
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
    public abstract class TriggerAction<T> : AttachedObject where T : DependencyObject
    {
        protected TriggerAction()
            : base(typeof(T))
        {
        }

        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }

        protected abstract void Invoke(object parameter);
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

    /// <summary>The attached collection Interaction.Behaviors of an element.</summary>
    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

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
    }
}
