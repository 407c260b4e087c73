/*
 * Wraps one integer index in an object so it can travel as state.
 */
using System;

internal class CallBackState
{
    public int m_Index;

    public CallBackState (int Index)
    {
        m_Index = Index;
    }
};
