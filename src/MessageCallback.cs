/*
 * Callback delegates that return nothing and take no arguments, or one to three arguments.
 */
using UnityEngine;

public delegate void MessageCallback();
public delegate void MessageCallback<T>( T arg1 );
public delegate void MessageCallback<T, U>( T arg1, U arg2 );
public delegate void MessageCallback<T, U, V>( T arg1, U arg2, V arg3 );
