/*
 * Generic container component that owns a list of children whose Owner type is the container's
 * derived type U. Adding a child sets its Owner to this container and removing it clears Owner. A
 * duplicate add or the removal of an unknown child does nothing. Initialize, Configure,
 * UnInitialize and Dispose visit every child before the container itself.
 */
using System;
using System.Collections.Generic;

namespace Bravevia.MotionControl.Core
{
    public class MCAbstractComponentCollection<U, T> : MCAbstractComponent<T>, IMCContainer where U : MCAbstractComponentCollection<U, T>
    {
        protected List<MCAbstractComponent<U>> InternalComponents = new List<MCAbstractComponent<U>>();
        public MCAbstractComponent<U> this[string componentName]
        {
            get { return GetComponent(componentName); }
        }
        /// <summary>
        /// 增加组件
        /// </summary>
        /// <param name="component">组件</param>
        public void AddComponent(MCAbstractComponent<U> component)
        {
            if (InternalComponents.Contains(component))
            {
                return;
            }
            // Assumes this instance is a U, giving the child a typed reference to its collection;
            // if it is not, the as-cast leaves Owner null.
            component.Owner = this as U;
            InternalComponents.Add(component);
        }
        /// <summary>
        /// 删除组件
        /// </summary>
        /// <param name="component">组件</param>
        public void RemoveComponent(MCAbstractComponent<U> component)
        {
            if (!InternalComponents.Contains(component))
            {
                return;
            }
            component.Owner = null;
            InternalComponents.Remove(component);
        }
        /// <summary>
        /// 获取组件
        /// </summary>
        /// <param name="componentName">组件名称</param>
        public virtual MCAbstractComponent<U> GetComponent(string componentName)
        {
            // Linear search that returns the first child whose Name matches exactly, or null when
            // none does; the string indexer relies on it.
            foreach (MCAbstractComponent<U> component in InternalComponents)
            {
                if (component.Name == componentName)
                {
                    return component;
                }
            }
            return null;
        }

        public override void Initialize()
        {
            foreach (var com in InternalComponents)
            {
                com.Initialize();
            }
            base.Initialize();
        }
        /// <summary>
        /// Sets IsConfigured directly instead of calling the base Configure.
        /// </summary>
        public override void Configure()
        {
            foreach (var com in InternalComponents)
            {
                com.Configure();
            }
            IsConfigured = true;
        }
        public override void UnInitialize()
        {
            foreach (var com in InternalComponents)
            {
                com.UnInitialize();
            }
            base.UnInitialize();
        }

        /// <summary>
        /// Children are disposed only on the explicit dispose path, before the base Dispose runs.
        /// </summary>
        protected override void Dispose(bool dispose)
        {
            if (dispose)
            {
                foreach (var com in InternalComponents)
                {
                    com.Dispose();
                }
            }
            base.Dispose(dispose);
        }


        public IMCName[] Components
        {
            // Returns a new array, so callers can iterate over it while children are added or
            // removed.
            get { return InternalComponents.ToArray(); }
        }
    }
}
