using System;
using System.Collections;
using UnityEngine;
using TelraTia.Patterns.Pooling.Generic;

namespace TelraTia.Patterns.Pooling
{
    /// <summary>
    /// Copies of a prefab kept under this object: Get hands out a released copy (else a new one) active,
    /// Release takes it back inactive. ActionOnCreate runs once for each new copy, ActionOnGet on each Get.
    /// </summary>
    public class GameObjectPool : MonoBehaviour
    {
        #region Members
        [SerializeField]
        private GameObject m_Prefab = null;

        private Pool<GameObject> m_Pool;
        #endregion

        #region Events
        public event Action<GameObject> ActionOnCreate;
        public event Action<GameObject> ActionOnGet;
        #endregion

        #region Properties
        public GameObject Prefab
        {
            get { return m_Prefab; }
            set { m_Prefab = value; }
        }

        private Pool<GameObject> Pool
        {
            get
            {
                if (m_Pool == null)
                {
                    m_Pool = new Pool<GameObject>(Create, null, OnGet, OnRelease);
                }
                return m_Pool;
            }
        }
        #endregion

        #region Public Methods
        public GameObject Get()
        {
            return Pool.Get();
        }

        public void Release(GameObject poolObject)
        {
            Pool.Release(poolObject);
        }

        /// <summary>
        /// Makes count new copies, released and ready to hand out.
        /// </summary>
        public void Fill(int count)
        {
            for (int i = 0; i < count; ++i)
            {
                Pool.Release(Create());
            }
        }

        /// <summary>
        /// Fills one copy every interval seconds, so the copies are not all made in one frame.
        /// </summary>
        public void TemporalFill(int count, float interval)
        {
            StartCoroutine(FillOverTime(count, interval));
        }
        #endregion

        #region Private Methods
        private GameObject Create()
        {
            GameObject poolObject = Instantiate(m_Prefab, transform);
            poolObject.name = m_Prefab.name;
            if (ActionOnCreate != null)
            {
                ActionOnCreate(poolObject);
            }
            return poolObject;
        }

        private void OnGet(GameObject poolObject)
        {
            poolObject.SetActive(true);
            if (ActionOnGet != null)
            {
                ActionOnGet(poolObject);
            }
        }

        private void OnRelease(GameObject poolObject)
        {
            poolObject.SetActive(false);
            poolObject.transform.SetParent(transform, false);
        }

        private IEnumerator FillOverTime(int count, float interval)
        {
            for (int i = 0; i < count; ++i)
            {
                yield return new WaitForSeconds(interval);
                Fill(1);
            }
        }
        #endregion
    }
}
