/*
 * Hands out items for reuse: Get pops the last released item or, with none held, builds one
 * through the factory; callbacks left null are skipped.
 */
using System;
using System.Collections.Generic;

namespace TelraTia.Patterns.Pooling.Generic
{
    /// <summary>
    /// Reuses released items: Get hands out a released item, else a new one from the factory; the
    /// callbacks run on each creation, get and release.
    /// </summary>
    public class Pool<T>
    {
        private readonly Func<T> m_Factory;
        private readonly Action<T> m_OnCreated;
        private readonly Action<T> m_OnGet;
        private readonly Action<T> m_OnReleased;
        /// <summary>
        /// A stack, so Get returns the item released last: releasing A then B makes the next Get
        /// return B.
        /// </summary>
        private readonly Stack<T> m_Released = new Stack<T>();

        public Pool(Func<T> factory, Action<T> onCreated, Action<T> onGet, Action<T> onReleased)
        {
            m_Factory = factory;
            m_OnCreated = onCreated;
            m_OnGet = onGet;
            m_OnReleased = onReleased;
        }

        public T Get()
        {
            T item;

            if (m_Released.Count > 0)
            {
                item = m_Released.Pop();
            }
            else
            {
                item = m_Factory();

                // Only new items reach the creation callback; reused items go straight to the get
                // callback, which every handed-out item passes.
                if (m_OnCreated != null)
                {
                    m_OnCreated(item);
                }
            }

            if (m_OnGet != null)
            {
                m_OnGet(item);
            }

            return item;
        }

        public void Release(T item)
        {
            // The release callback runs before the item is stored and can be handed out again.
            if (m_OnReleased != null)
            {
                m_OnReleased(item);
            }

            m_Released.Push(item);
        }
    }
}
