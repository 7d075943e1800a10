using UnityEngine;
using Xunit;

public class PhysicsTests
{
    class Probe : MonoBehaviour
    {
        public int enters, exits;
        public ControllerColliderHit hit;
        void OnTriggerEnter(Collider c) { enters++; }
        void OnTriggerExit(Collider c) { exits++; }
        void OnControllerColliderHit(ControllerColliderHit h) { hit = h; }
    }

    static BoxCollider Box(string name, Vector3 pos, Vector3 size, int layer = 0)
    {
        GameObject go = new GameObject(name) { layer = layer };
        go.transform.position = pos;
        BoxCollider b = go.AddComponent<BoxCollider>();
        b.size = size;
        return b;
    }

    static CharacterController Walker(Vector3 pos)
    {
        GameObject go = new GameObject("walker") { layer = 9 };
        go.transform.position = pos;
        go.AddComponent<Probe>();
        return go.AddComponent<CharacterController>();
    }

    [Fact]
    public void RaycastFindsTheNearestBoxInMaskAndRange()
    {
        EngineHost.Reset();
        BoxCollider near = Box("near", new Vector3(5, 0, 0), Vector3.one, 8);
        Box("far", new Vector3(10, 0, 0), Vector3.one);
        RaycastHit hit;

        Assert.True(Physics.Raycast(Vector3.zero, new Vector3(2, 0, 0), out hit));
        Assert.Same(near.transform, hit.transform);
        Assert.Equal(new Vector3(4.5f, 0, 0), hit.point);
        Assert.Equal(-Vector3.right, hit.normal);
        Assert.Equal(4.5f, hit.distance, 3);

        Assert.True(Physics.Raycast(Vector3.zero, Vector3.right, out hit, Mathf.Infinity, ~(1 << 8)));
        Assert.Equal("far", hit.collider.name);
        Assert.False(Physics.Raycast(Vector3.zero, Vector3.right, out hit, 4f));
        // A ray starting inside a box does not hit that box.
        Assert.True(Physics.Raycast(new Vector3(5, 0, 0), Vector3.right, out hit));
        Assert.Equal("far", hit.collider.name);
        near.enabled = false;
        Assert.Equal(new[] { "far" }, System.Array.ConvertAll(Physics.OverlapSphere(new Vector3(7.5f, 0, 0), 2.1f), c => c.name));
    }

    [Fact]
    public void ControllerLandsOnFloorAndStopsAtWallsUnlessLayersIgnoreEachOther()
    {
        EngineHost.Reset();
        BoxCollider floor = Box("floor", new Vector3(0, -0.5f, 0), new Vector3(20, 1, 20));
        BoxCollider wall = Box("wall", new Vector3(3, 1, 0), new Vector3(1, 2, 20), 8);
        CharacterController cc = Walker(new Vector3(0, 3, 0));

        Assert.Equal(CollisionFlags.None, cc.Move(new Vector3(0, -1.5f, 0)));
        Assert.False(cc.isGrounded);
        Assert.Equal(CollisionFlags.Below, cc.Move(new Vector3(0, -1.5f, 0)));
        Assert.True(cc.isGrounded);
        Assert.Equal(1f, cc.transform.position.y, 3);
        Probe probe = cc.GetComponent<Probe>();
        Assert.Same(floor, probe.hit.collider);
        Assert.Equal(Vector3.up, probe.hit.normal);

        Assert.Equal(CollisionFlags.Sides, cc.Move(new Vector3(5, 0, 0)));
        Assert.Equal(new Vector3(2, 1, 0), cc.transform.position);
        Assert.Same(wall, probe.hit.collider);
        Assert.Equal(-Vector3.right, probe.hit.normal);

        Physics.IgnoreLayerCollision(8, 9);
        try { Assert.Equal(CollisionFlags.Below, cc.Move(new Vector3(5, -0.1f, 0))); }
        finally { Physics.IgnoreLayerCollision(8, 9, false); }
        Assert.Equal(7f, cc.transform.position.x, 3);
    }

    [Fact]
    public void RigidbodyFallsUntilItRestsOnASolidBox()
    {
        EngineHost.Reset();
        Box("floor", new Vector3(0, -0.5f, 0), new Vector3(20, 1, 20));
        Rigidbody body = Box("ball", new Vector3(0, 5, 0), Vector3.one).gameObject.AddComponent<Rigidbody>();
        body.AddForce(new Vector3(1, 0, 0), ForceMode.VelocityChange);

        EngineHost.Frame(0.5f);
        Assert.True(body.velocity.y < -4.5f && body.transform.position.y < 4f);
        Assert.True(body.transform.position.x > 0.4f);
        for (int i = 0; i < 4; i++) EngineHost.Frame(0.5f);
        Assert.Equal(0.5f, body.transform.position.y, 3);
        Assert.Equal(0f, body.velocity.y);

        body.isKinematic = true;
        body.transform.position = new Vector3(0, 5, 0);
        EngineHost.Frame(0.5f);
        Assert.Equal(5f, body.transform.position.y);
    }

    [Fact]
    public void MoverEnteringAndLeavingATriggerTellsBothOnce()
    {
        EngineHost.Reset();
        BoxCollider zone = Box("zone", new Vector3(0, 1, 0), new Vector3(2, 2, 2));
        zone.isTrigger = true;
        Probe zoneProbe = zone.gameObject.AddComponent<Probe>();
        CharacterController cc = Walker(new Vector3(-5, 1, 0));
        Probe probe = cc.GetComponent<Probe>();

        for (int i = 0; i < 20; i++) { cc.Move(new Vector3(0.5f, 0, 0)); EngineHost.Frame(0.02f); }
        Assert.Equal(1, probe.enters);
        Assert.Equal(1, zoneProbe.enters);
        Assert.Equal(1, zoneProbe.exits);
        Assert.Equal(1, probe.exits);

        // A disabled trigger is left without an exit; enabled again it is entered again.
        cc.transform.position = Vector3.zero;
        EngineHost.Frame(0.02f);
        zone.enabled = false;
        EngineHost.Frame(0.02f);
        zone.enabled = true;
        EngineHost.Frame(0.02f);
        Assert.Equal(3, zoneProbe.enters);
        Assert.Equal(1, zoneProbe.exits);
    }
}
