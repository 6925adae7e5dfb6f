/*
 * A value type that carries a single socket layer number, set through its constructor.
 */
using UnityEngine;

public struct SocketInfoStruct
{
    public int  m_socketLayer;

    public SocketInfoStruct(int layer)  { m_socketLayer = layer; }
}
