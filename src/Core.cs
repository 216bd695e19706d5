/*
 * Keeps one registry, shared by the whole program, that maps a Type key to a single subsystem
 * object. Code can register a service once and look it up from anywhere. The generic and
 * Type-based overloads mirror each other and all read through GetInternal, which never logs, while
 * Get logs an error when nothing is registered. Register and Unregister fire their events only
 * after the dictionary has changed, so listeners already see the new state. GetOrFind falls back
 * to a scene search for Unity objects, and Map runs a callback only when the subsystem exists.
 */
using System;
using System.Collections.Generic;

public static class Core {

  /// Global data
  private static Dictionary<System.Type,object> _subsystems = new Dictionary<Type,object>();

  public static event Action<System.Type> onSubsystemRegister;
  public static event Action<System.Type> onSubsystemUnregister;

  /// <summary>
  /// Replaces the dictionary rather than clearing it, so a map obtained earlier through subsystems
  /// keeps its old entries; it also drops every event listener.
  /// </summary>
  public static void ClearRaw() {
    _subsystems = new Dictionary<System.Type,object>();
    onSubsystemRegister = null;
    onSubsystemUnregister = null;
  }

  public static Dictionary<System.Type,object> subsystems {
    get{ return _subsystems; }
  }

  /// <summary>
  /// The key is typeof(T), the static type at the call site, not the object's runtime type. With
  /// strict false a second registration for the same key is ignored silently; with strict true it
  /// logs an error, and in both cases the first object stays.
  /// </summary>
  public static void Register<T>( T subsystem, bool strict=true ){
    var existing = GetInternal<T>();
    if(existing == null ) {
      _subsystems.Add( typeof(T), subsystem );
      if(onSubsystemRegister != null) onSubsystemRegister( typeof(T) );
      ZENLANIX.Debug.Log("subsystem: "+typeof(T));
    } else if( strict ) ZENLANIX.Debug.LogError( "Subsystem already registered: "+typeof(T) );
  }

  public static void Register(Type type, object subsystem, bool strict) {

    var existing = GetInternal(type);
    if(existing == null ) {
      _subsystems.Add( type, subsystem );
      if(onSubsystemRegister != null) onSubsystemRegister( type );
      ZENLANIX.Debug.Log("subsystem: "+type);
    } else if( strict ) ZENLANIX.Debug.LogError( "Subsystem already registered: "+type );
  } 

  /// <summary>
  /// Removes only when the caller passes the same reference that is registered, compared by
  /// reference.
  /// </summary>
  public static void Unregister<T>( T subsystem ) where T : class {
    var existing = GetInternal<T>();
    if(existing != null ) {

      if(existing == subsystem) {
        _subsystems.Remove( typeof(T) );
        if(onSubsystemUnregister != null) onSubsystemUnregister( typeof(T) );
        ZENLANIX.Debug.Log("subsystem unregister: "+typeof(T));
      } else ZENLANIX.Debug.LogError( "Type and reference mismatch" );
    } else {
      ZENLANIX.Debug.LogError( "Subsystem not registered: "+typeof(T) );
    }
  }

  public static void Unregister(Type type, object subsystem ) {

    var existing = GetInternal(type);
    if(existing != null ) {
      
      if(existing == subsystem) {
        _subsystems.Remove( type );
        if(onSubsystemUnregister != null) onSubsystemUnregister( type );
        ZENLANIX.Debug.Log("subsystem unregister: "+type);
      } else ZENLANIX.Debug.LogError( "Type and reference mismatch" );
    } else ZENLANIX.Debug.LogError( "Subsystem not registered: "+type );
  }

  public static bool Exists<T>() {
    return GetInternal<T>() != null;
  }

  public static bool Exists(Type type) {
    return GetInternal(type) != null;
  }

  /// <summary>
  /// Removes without the reference check and without logging; a missing key is a silent no-op.
  /// </summary>
  public static void Unregister<T>() {
    var existing = GetInternal<T>();
    if(existing != null ) {
      _subsystems.Remove( typeof(T) );
      if(onSubsystemUnregister != null) onSubsystemUnregister( typeof(T) );
    }
  }

  public static object Get(Type type) {
    var ret = GetInternal(type);
    if(ret == null) ZENLANIX.Debug.LogError( "Subsystem not found "+type );
    return ret;
  }

  public static T Get<T>() {
    var ret = GetInternal<T>();
    if(ret == null) ZENLANIX.Debug.LogError( "Subsystem not found "+typeof(T) );
    return ret;
  }

  /// <summary>
  /// A scene object found here is registered with strict false, so later calls return it from the
  /// dictionary without searching again.
  /// </summary>
  public static T GetOrFind<T>() where T : UnityEngine.Object {
    var ret = GetInternal<T>();
    if(ret == null) {
      ret = UnityEngine.Object.FindObjectOfType<T>();
      if(ret != null) {
        Register<T>(ret, false);
      }
    }
    return ret;
  }

  public static void Map<T>( Action<T> f ){
    if(Exists<T>()) f( Get<T>() );
  }

  public static TRes Map<T,TRes>( Func<T, TRes> f, TRes def ){
    if(Exists<T>()) return f( Get<T>() );
    return def;
  }
  
  static T GetInternal<T>() {
    object subsystem = null;
    _subsystems.TryGetValue( typeof(T), out subsystem);
    return (T)subsystem;
  }

  static object GetInternal(Type type) {
    object subsystem = null;
    _subsystems.TryGetValue( type, out subsystem);
    return subsystem;
  }
}
