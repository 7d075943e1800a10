// Stand-in for PUN's transport and serialization: a loopback TCP link to stubs/PhotonServer and the argument codec (see README).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

// One connection: a background thread connects, then reads frames (int32 length + payload) into the inbox.
internal class Link
{
    public static readonly byte[] Opened = { 250 }, Failed = { 251 }, Closed = { 252 };
    public readonly ConcurrentQueue<byte[]> inbox = new ConcurrentQueue<byte[]>();
    /// <summary>
    /// All traffic runs over one TCP connection with Nagle's delay off, while PUN connects over UDP
    /// unless set otherwise.
    /// </summary>
    readonly TcpClient tcp = new TcpClient { NoDelay = true };
    Stream stream;

    public Link(string host, int port)
    {
        new Thread(() => Run(host, port)) { IsBackground = true }.Start();
    }

    void Run(string host, int port)
    {
        try
        {
            tcp.Connect(host, port);
            stream = tcp.GetStream();
        }
        catch (Exception)
        {
            inbox.Enqueue(Failed);
            return;
        }
        inbox.Enqueue(Opened);
        try
        {
            BinaryReader r = new BinaryReader(stream);
            while (true)
            {
                int length = r.ReadInt32();
                byte[] frame = r.ReadBytes(length);
                if (frame.Length < length) break;
                inbox.Enqueue(frame);
            }
        }
        catch (Exception) { }
        inbox.Enqueue(Closed);
    }

    public void Send(byte[] frame)
    {
        try { if (stream != null) stream.Write(frame, 0, frame.Length); }
        catch (Exception) { tcp.Close(); }
    }

    public void Close()
    {
        tcp.Close();
    }
}

// Tagged binary values: the argument types the scripts send.
internal static class Wire
{
    /// <summary>
    /// Only the types listed here are encoded and any other throws, while PUN also sends custom
    /// types registered with PhotonPeer.RegisterType, which this codec has no hook for.
    /// </summary>
    public static void Write(BinaryWriter w, object o)
    {
        if (o == null) w.Write((byte)0);
        else if (o is int) { w.Write((byte)1); w.Write((int)o); }
        else if (o is float) { w.Write((byte)2); w.Write((float)o); }
        else if (o is double) { w.Write((byte)3); w.Write((double)o); }
        else if (o is bool) { w.Write((byte)4); w.Write((bool)o); }
        else if (o is string) { w.Write((byte)5); w.Write((string)o); }
        else if (o is Vector3)
        {
            Vector3 v = (Vector3)o;
            w.Write((byte)6); w.Write(v.x); w.Write(v.y); w.Write(v.z);
        }
        else if (o is Quaternion)
        {
            Quaternion q = (Quaternion)o;
            w.Write((byte)7); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w);
        }
        else if (o is Hashtable)
        {
            Hashtable h = (Hashtable)o;
            w.Write((byte)8); w.Write(h.Count);
            foreach (DictionaryEntry e in h) { Write(w, e.Key); Write(w, e.Value); }
        }
        else if (o is object[])
        {
            object[] a = (object[])o;
            w.Write((byte)9); w.Write(a.Length);
            foreach (object x in a) Write(w, x);
        }
        else if (o is PhotonPlayer) { w.Write((byte)10); w.Write(((PhotonPlayer)o).ID); }
        else if (o is Enum) { w.Write((byte)11); w.Write(o.GetType().AssemblyQualifiedName); w.Write(Convert.ToInt64(o)); }
        else if (o is byte) { w.Write((byte)12); w.Write((byte)o); }
        else if (o is short) { w.Write((byte)13); w.Write((short)o); }
        else if (o is long) { w.Write((byte)14); w.Write((long)o); }
        else if (o is Array)
        {
            Array a = (Array)o;
            w.Write((byte)15); w.Write(o.GetType().GetElementType().AssemblyQualifiedName); w.Write(a.Length);
            foreach (object x in a) Write(w, x);
        }
        else throw new ArgumentException("PUN stand-in can't send a " + o.GetType());
    }

    public static object Read(BinaryReader r)
    {
        switch (r.ReadByte())
        {
            case 0: return null;
            case 1: return r.ReadInt32();
            case 2: return r.ReadSingle();
            case 3: return r.ReadDouble();
            case 4: return r.ReadBoolean();
            case 5: return r.ReadString();
            case 6: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
            case 7: return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
            case 8:
                Hashtable h = new Hashtable();
                for (int n = r.ReadInt32(); n > 0; n--) { object k = Read(r); h[k] = Read(r); }
                return h;
            case 9:
                object[] a = new object[r.ReadInt32()];
                for (int i = 0; i < a.Length; i++) a[i] = Read(r);
                return a;
            case 10:
                int id = r.ReadInt32();
                return PhotonNetwork.Player(id) ?? new PhotonPlayer(id, "", false);
            case 11: return Enum.ToObject(Type.GetType(r.ReadString(), true), r.ReadInt64());
            case 12: return r.ReadByte();
            case 13: return r.ReadInt16();
            case 14: return r.ReadInt64();
            case 15:
                Array t = Array.CreateInstance(Type.GetType(r.ReadString(), true), r.ReadInt32());
                for (int i = 0; i < t.Length; i++) t.SetValue(Read(r), i);
                return t;
        }
        throw new InvalidDataException("unknown value tag");
    }

    public static byte[] Bytes(object o)
    {
        MemoryStream m = new MemoryStream();
        Write(new BinaryWriter(m), o);
        return m.ToArray();
    }

    public static object FromBytes(byte[] b)
    {
        return b.Length == 0 ? null : Read(new BinaryReader(new MemoryStream(b)));
    }
}
