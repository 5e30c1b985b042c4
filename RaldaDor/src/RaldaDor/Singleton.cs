/*
 * Lazy single instance per type for plain classes. Instance builds T with new on first use and
 * keeps it in a static field until DestroyInstance clears it; the next access then builds a fresh
 * one. The constructor runs OnInit, and Dispose runs OnDispose once without clearing the instance.
 */
using UnityEngine;

namespace RaldaDor
{
    public class Singleton<T> where T : class, new()
    {
        private static T mInstance;
        protected bool mIsInited = false;
        public static T Instance
        {
            get
            {
                if (mInstance == default(T))
                {
                    mInstance = new T();
                }
                return mInstance;
            }
        }

        protected Singleton()
        {
            if (!mIsInited)
            {
                // OnInit runs inside the base constructor, before the subclass's constructor body,
                // so it sees the subclass's field initialisers but not its constructor
                // assignments.
                OnInit();
                mIsInited = true;
            }
        }

        public void Create()
        {
        }

        protected virtual void OnInit()
        {
        }

        public void Dispose()
        {
            if (mIsInited)
            {
                OnDispose();
                mIsInited = false;
            }
        }

        public static void DestroyInstance()
        {
            mInstance = default(T);
        }

        public static bool HaveInstance()
        {
            return mInstance != default(T);
        }

        protected virtual void OnDispose()
        {

        }
    }
}
