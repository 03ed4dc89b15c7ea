// Stands in for Android.Runtime.JavaList<T> (a java.util.ArrayList seen as an IList<T>).
namespace Android.Runtime;

/// <summary>A list handed to Java APIs to be filled.</summary>
public class JavaList<T> : System.Collections.ObjectModel.Collection<T> { }
