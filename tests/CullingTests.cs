/*
 * Drives the three culling components through the engine host: each test builds a root transform
 * with renderers under it and puts a culling component on a camera or player. It then steps frames
 * with Host.Frame or Host.Run and reads back which renderers, game objects and cameras are on. The
 * helpers Put, Shown, Box2D and Sphere set up that shape, so a test only picks positions and
 * settings. Shown keeps argument order, so each expected array lines up with the renderers as they
 * are listed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CullingTests : EngineTest
{
    /// <summary>
    /// Parents the renderer to root, because root is what the culling components are given as
    /// parentRootTransform. It sets y to 0 so only x and z vary.
    /// </summary>
    static T Put<T>(Transform root, float x, float z) where T : Renderer, new()
    {
        T renderer = AddChild<T>("Renderer", root);
        renderer.transform.position = new Vector3(x, 0f, z);
        return renderer;
    }

    static bool[] Shown(params Renderer[] renderers)
    {
        // Reads the enabled flags, not activeSelf, so a renderer switched off while its object
        // stays active still counts as hidden.
        return renderers.Select(r => r.enabled).ToArray();
    }

    static DORDAVIA_CullingBox2D Box2D(Transform root)
    {
        // The 2D box is built on an orthographic camera, and the tests read that camera's size
        // back after it has run.
        Camera camera = Add<Camera>("Camera");
        camera.orthographic = true;
        DORDAVIA_CullingBox2D culling = camera.gameObject.AddComponent<DORDAVIA_CullingBox2D>();
        culling.parentRootTransform = root;
        return culling;
    }

    [Fact]
    public void Box2DShowsSpritesInTheOrthographicViewAndHidesTheOthers()
    {
        Transform root = new GameObject("World").transform;
        // One sprite sits in view at (15, 10) and one beside it at x 40. The next three lie behind
        // the camera, past the far distance and nearer than the near distance, so each side of the
        // box gets checked.
        SpriteRenderer inView = Put<SpriteRenderer>(root, 15f, 10f), beside = Put<SpriteRenderer>(root, 40f, 10f);
        SpriteRenderer behind = Put<SpriteRenderer>(root, 0f, -10f), tooFar = Put<SpriteRenderer>(root, 0f, 2000f);
        SpriteRenderer tooNear = Put<SpriteRenderer>(root, 0f, 0.1f);
        // A depth of 0.1 at z 0.1 keeps the whole sprite inside the near distance, so it cannot
        // reach into the box.
        tooNear.size = new Vector3(1f, 1f, 0.1f);
        DORDAVIA_CullingBox2D culling = Box2D(root);
        // With fading off, a change of visibility shows on the enabled flag after one frame
        // instead of after a fade.
        culling.enableFading = false;
        Camera camera = culling.GetComponent<Camera>();

        Host.Frame(0.02f);
        // After the first frame the camera's orthographic size is 10, which is why x 15 is inside
        // the view and x 40 is not.
        Assert.Equal(10f, camera.orthographicSize);
        Assert.Equal(new[] { true, false, false, false, false }, Shown(inView, beside, behind, tooFar, tooNear));
        // The test expects a requested size of 300 to end as an orthographic size of 250, which
        // still makes the view wide enough to take in x 40.
        culling.size = 300;
        Host.Run(0.04f);
        Assert.Equal(250f, camera.orthographicSize);
        Assert.True(beside.enabled);
    }

    [Fact]
    public void Box2DCullsOnlyListedTagsAndLayersWithAColourUntilUnregistered()
    {
        Transform root = new GameObject("World").transform;
        // All four of these sprites sit out of view at x 40, so only the tag, the layer or the
        // missing colour can leave them on.
        SpriteRenderer plain = Put<SpriteRenderer>(root, 40f, 10f), tagged = Put<SpriteRenderer>(root, 40f, 10f);
        SpriteRenderer layered = Put<SpriteRenderer>(root, 40f, 10f), colourless = Put<SpriteRenderer>(root, 40f, 10f);
        SpriteRenderer dropped = Put<SpriteRenderer>(root, 0f, 10f);
        tagged.tag = "Enemy";
        layered.gameObject.layer = 5;
        colourless.material = new Material();
        DORDAVIA_CullingBox2D culling = Box2D(root);
        culling.enableFading = false;

        Host.Frame(0.02f);
        Assert.Equal(new[] { false, true, true, true, true }, Shown(plain, tagged, layered, colourless, dropped));
        // After unregistering, moving the sprite out of view no longer switches it off, because
        // the component has stopped handling it.
        culling.UnregisterObject(dropped);
        dropped.transform.position = new Vector3(40f, 0f, 10f);
        Host.Run(0.1f);
        Assert.True(dropped.enabled);
    }

    [Fact]
    public void Box2DFadesASpriteOutThenSwitchesItOffAndFadesItBackIn()
    {
        Transform root = new GameObject("World").transform;
        SpriteRenderer sprite = Put<SpriteRenderer>(root, 0f, 10f);
        DORDAVIA_CullingBox2D culling = Box2D(root);
        // With disableGameObject set, the fade's end also turns off the sprite's game object, as
        // the later activeSelf checks expect.
        culling.disableGameObject = true;
        Host.Frame(0.02f);
        // The fade manager is read after the first frame, by which time the culling component has
        // attached one to the sprite.
        DORDAVIA_FadeManager fade = sprite.GetComponent<DORDAVIA_FadeManager>();

        // Out of view: the alpha falls at 5 a second, then the sprite and its object go off.
        sprite.transform.position = new Vector3(40f, 0f, 10f);
        Host.Run(0.1f);
        Assert.InRange(sprite.material.color.a, 0.5f, 0.8f);
        Assert.True(sprite.enabled && fade.isVisible && sprite.gameObject.activeSelf);
        Host.Run(0.2f);
        Assert.Equal(0f, sprite.material.color.a);
        Assert.False(sprite.enabled || fade.isVisible || sprite.gameObject.activeSelf);

        // Back in view: on again at once, the alpha rising at 2 a second.
        sprite.transform.position = new Vector3(0f, 0f, 10f);
        Host.Run(0.3f);
        Assert.True(sprite.enabled && fade.isVisible && sprite.gameObject.activeSelf);
        Assert.InRange(sprite.material.color.a, 0.4f, 0.6f);
        Host.Run(0.3f);
        Assert.Equal(1f, sprite.material.color.a);
    }

    static DORDAVIA_CullingSphere Sphere(Transform root, Camera main)
    {
        DORDAVIA_CullingSphere culling = main.gameObject.AddComponent<DORDAVIA_CullingSphere>();
        culling.parentRootTransform = root;
        // Sphere tests use the main camera's view unless a test turns the orthographic camera on
        // itself.
        culling.useOrthoCamera = false;
        return culling;
    }

    [Fact]
    public void SphereShowsRenderersWithinTheRadiusAndTheViewAndSwitchesObjectsOff()
    {
        Transform root = new GameObject("World").transform;
        // From these positions, z 10 is inside the radius, z 50 is outside, and (20, 5) is close
        // but outside the view.
        Renderer near = Put<Renderer>(root, 0f, 10f), far = Put<Renderer>(root, 0f, 50f), beside = Put<Renderer>(root, 20f, 5f);
        DORDAVIA_CullingSphere culling = Sphere(root, Add<Camera>("Main"));
        culling.disableGameObject = true;

        Host.Frame(0.02f);
        Assert.Equal(new[] { true, false, false }, Shown(near, far, beside));
        Assert.False(far.gameObject.activeSelf || beside.gameObject.activeSelf);
        // Moving the far renderer to z 20 brings it back, so the radius edge lies between 20 and
        // 50.
        far.transform.position = new Vector3(0f, 0f, 20f);
        Host.Run(0.04f);
        Assert.True(far.enabled && far.gameObject.activeSelf);
        // An offsetY of 30 is expected to take even the renderer at z 10 out of the culled region.
        culling.offsetY = 30f;
        Host.Run(0.04f);
        Assert.False(near.enabled);
    }

    [Fact]
    public void SphereShowsWhatItsOrthographicCameraSeesAtAnyDistance()
    {
        Transform root = new GameObject("World").transform;
        // Both renderers are 100 away, which is well past the perspective radius, so only the
        // orthographic view decides between them.
        Renderer ahead = Put<Renderer>(root, 0f, 100f), aside = Put<Renderer>(root, 40f, 100f);
        Camera main = Add<Camera>("Main");
        AddChild<Camera>("Ortho", main).orthographic = true;
        Sphere(root, main).useOrthoCamera = true;
        Host.Frame(0.02f);
        Assert.Equal(new[] { true, false }, Shown(ahead, aside));
    }

    [Fact]
    public void SphereSwitchesCamerasAndCullsFromTheActiveOne()
    {
        Transform root = new GameObject("World").transform;
        Renderer target = Put<Renderer>(root, 0f, 210f);
        Camera main = Add<Camera>("Main");
        List<Camera> extra = new List<Camera> { Add<Camera>("Extra0"), Add<Camera>("Extra1") };
        extra[0].transform.position = new Vector3(0f, 0f, 200f);
        // Each extra camera has a child camera, so the test can check that a child is switched on
        // and off together with its parent.
        Camera[] cameras = { main, extra[0], AddChild<Camera>("Child0", extra[0]), extra[1], AddChild<Camera>("Child1", extra[1]) };
        DORDAVIA_CullingSphere culling = Sphere(root, main);
        culling.useAdditionalCameras = true;
        culling.additionalCamera = extra;

        Host.Frame(0.02f);
        Assert.Equal(new[] { true, false, false, false, false }, cameras.Select(c => c.enabled));
        Assert.False(target.enabled);
        culling.SwitchActiveCamera();
        Host.Run(0.04f);
        // Active camera IDs index additionalCamera, and the main camera has the ID -1.
        Assert.Equal(0, culling.GetActiveCameraID());
        Assert.Same(extra[0], culling.GetActiveCamera());
        Assert.Equal(new[] { false, true, true, false, false }, cameras.Select(c => c.enabled));
        // The target at z 210 is near the first extra camera at z 200, so it shows only while that
        // camera is active.
        Assert.True(target.enabled);
        culling.SwitchActiveCamera();
        Host.Run(0.04f);
        Assert.Equal(new[] { false, false, false, true, true }, cameras.Select(c => c.enabled));
        Assert.False(target.enabled);
        // A third switch goes back to the main camera, so the order runs main, extra 0, extra 1
        // and main again.
        culling.SwitchActiveCamera();
        Assert.Equal(-1, culling.GetActiveCameraID());
        Assert.Same(main, culling.GetActiveCamera());
        Assert.Equal(new[] { true, false, false, false, false }, cameras.Select(c => c.enabled));
        // SetActiveCamera takes effect in the same call, since no frame runs before the checks
        // below.
        culling.SetActiveCamera(0);
        Assert.Same(extra[0], culling.GetActiveCamera());
        Assert.Equal(new[] { false, true, true, false, false }, cameras.Select(c => c.enabled));
    }

    [Fact]
    public void Sphere2DShowsSpritesNearThePlayerInTheCameraViewAndSetsItsFieldOfView()
    {
        Transform root = new GameObject("World").transform;
        SpriteRenderer near = Put<SpriteRenderer>(root, 0f, 5f), far = Put<SpriteRenderer>(root, 0f, 40f), beside = Put<SpriteRenderer>(root, 25f, 0f);
        GameObject player = new GameObject("Player");
        Camera camera = AddChild<Camera>("Camera", player.transform);
        // The camera is a child of the player and sits 10 behind it on z. The culling component
        // goes on the player.
        camera.transform.position = new Vector3(0f, 0f, -10f);
        DORDAVIA_CullingSphere2D culling = player.AddComponent<DORDAVIA_CullingSphere2D>();
        culling.parentRootTransform = root;
        culling.enableFading = false;
        culling.disableGameObject = true;

        Host.Frame(0.02f);
        Assert.Equal(new[] { true, false, false }, Shown(near, far, beside));
        culling.fov = 200f;
        Host.Run(0.04f);
        // A requested fov of 200 ends as a field of view of 180, and the wider view then takes in
        // the sprite at x 25.
        Assert.Equal(180f, camera.fieldOfView);
        Assert.Equal(new[] { true, false, true }, Shown(near, far, beside));
    }
}
