/*
 * Keeps one shared APIUtils for the process: Initialize builds it from a config path and stores
 * it, replacing any earlier one, and GetAPI returns it but throws until Initialize has run.
 */
using System;

namespace MaterialLibraryCOM
{
    public static class APIFactory
    {
        private static bool isInitialized = false;
        private static APIUtils api;

        public static APIUtils Initialize(string configFilepath, bool checkUpgrade = false, bool isDebug = false)
        {
            api = new APIUtils(configFilepath, checkUpgrade, isDebug);
            isInitialized = true;
            return api;
        }

        public static APIUtils GetAPI()
        {
            if(isInitialized)
            {
                return api;
            }
            else
            {
                throw new Exception("APIFactory not initialized");
            }
        }
        
    }
}
