/*
 * Wraps an asset bundle load so a coroutine can yield on it and then fetch the bundle. While
 * loading, keepWaiting stays true. The first Get after completion registers the bundle in
 * AssetBundleCollection under its relative path and fires the access callback once. Later Get
 * calls just look the bundle up in that collection.
 */
using TelraTia.AssetDownloader.AssetBundles;
using UnityEngine;

namespace TelraTia.AssetDownloader
{
    public sealed class AsyncBundleLoadRequest : CustomYieldInstruction
    {
        public delegate void OnCompleteDelegate(AsyncBundleLoadRequest request);

        private string m_RelativePath;
        private AssetBundleCreateRequest m_Request;
        private OnCompleteDelegate m_OnAccessed;

        public AsyncBundleLoadRequest(string relativePath)
        {
            // With no underlying request, the request counts as complete at once, and Get only
            // reads a bundle already held in the collection.
            m_Request = null;
            m_RelativePath = relativePath;
        }

        public AsyncBundleLoadRequest(AssetBundleCreateRequest createRequest, string relativePath, OnCompleteDelegate onAccessed)
        {
            m_Request = createRequest;
            m_RelativePath = relativePath;
            m_OnAccessed = onAccessed;
        }

        public bool IsComplete
        {
            get
            {
                return m_Request == null || m_Request.isDone;
            }
        }

        public string RelativePath
        {
            get
            {
                return m_RelativePath;
            }
        }

        public override bool keepWaiting
        {
            get
            {
                return !IsComplete;
            }
        }

        public AssetBundle Get()
        {
            if(m_Request != null)
            {
                if(m_Request.isDone)
                {
                    var bundle = m_Request.assetBundle;
                    // The request is cleared before registering, so a second Get skips this branch
                    // and does not add the bundle again.
                    m_Request = null;
                    AssetBundleCollection.Add(m_RelativePath, bundle);
                }
                else
                {
                    throw new System.InvalidOperationException("The async request for '" + m_RelativePath + "' is being accessed before it has completed. Please yield on the request or wait for IsComplete to be done");
                }
            }

            if(m_OnAccessed != null)
            {
                // Runs after registration, so the callback can already find the bundle in the
                // collection. Clearing the field makes it fire only once.
                m_OnAccessed(this);
                m_OnAccessed = null;
            }

            var loadedBundle = AssetBundleCollection.GetLoadedBundle(m_RelativePath);
            if(loadedBundle != null)
            {
                return loadedBundle.Bundle;
            }
            else
            {
                // Null when the collection holds no entry for this path.
                return null;
            }
        }
    }
}
