namespace Facebook.Unity.Mobile.Android {
    // This is designed to mimic the the JNI mapping
    // http://msdn.microsoft.com/en-us/library/windows/desktop/bb309142%28v=vs.85%29.aspx
    // http://developer.android.com/training/articles/perf-jni.html
    // https://www.chromium.org/developers/design-documents/android-jni
    // https://wiki.mozilla.org/Mobile/Java_JNI_Best_practices
    internal interface IAndroidJavaClass {
        /// <summary>
        /// The generic form returns a value but takes no arguments. The void form below takes
        /// params arguments but returns nothing.
        /// </summary>
        T CallStatic<T>(string methodName);

        void CallStatic(string methodName, params object[] args);
    }
}
