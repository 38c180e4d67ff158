/*
 * Delegate types for callbacks that return nothing, one name overloaded by generic arity to take
 * zero to five typed arguments.
 */
namespace Assets.Script.Utilities
{
    public delegate void Callback();
    public delegate void Callback<T1>(T1 t1);
    public delegate void Callback<T1, T2>(T1 t1, T2 t2);
    public delegate void Callback<T1, T2, T3>(T1 t1, T2 t2, T3 t3);
    public delegate void Callback<T1, T2, T3, T4>(T1 t1, T2 t2, T3 t3, T4 t4);
    public delegate void Callback<T1, T2, T3, T4, T5>(T1 t1, T2 t2, T3 t3, T4 t4, T5 t5);
}
