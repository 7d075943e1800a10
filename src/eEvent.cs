/*
 * Holds one event passed through EventController: its type, an optional source, two untyped data
 * slots, a position, and a flag that stops delivery to later listeners. The Vector3 constructors
 * store the position in both mPos and mData1.
 */
using UnityEngine;


public class eEvent{
	public eEventType mType;
	public object mSource;
	public object mData1;
	public object mData2;
	public Vector3 mPos;
    public bool canPropagation = true;

	public eEvent(eEventType type) {
		mType = type;
	}

    public eEvent(eEventType type, Vector3 pos) {
		mType = type;
		mPos = pos;
		mData1 = pos;
	}

    public eEvent(eEventType type, Vector3 pos, object data2) {
		mType = type;
		mPos = pos;
		mData1 = pos;
		mData2 = data2;
	}
	
	public eEvent(eEventType type, object data1) {
		mType = type;
		mData1 = data1;
	}
}
