/*
 * Builds and animates a 3D battle scene from an SMEnvironment. Init places the path and side
 * terrain meshes, textures them, sets up lights, particles and fog, picks a camera pose from the
 * screen aspect ratio, and scatters prop objects. After StartWorldMovement, each Update scrolls
 * the texture offsets, pushes the props backward and wraps them to the far end, steers the
 * environment particles and shakes the root. This continues until movementDuration has elapsed,
 * and WORLD_MOVEMENT_COMPLETE is then dispatched once. Prop materials are cached per type string
 * and shared by every prop of that type.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Battle3DView : MonoBehaviour
{
    /// <summary>
    /// A camera pose tuned for one screen size. SetCameraTransformFromAspectRatio treats
    /// neighbouring entries of cameraPositions as ranges, so the array is expected to be in
    /// ascending aspectRatio order.
    /// </summary>
    [Serializable]
    public class CameraTransform
    {
        public string name;
        public Vector3 position;
        public Vector3 rotation;
        public Vector2 screenDimensions;

        public Quaternion rotationQuat
        {
            get
            {
                return Quaternion.Euler(rotation);
            }
        }

        /// <summary>
        /// Width over height: 1920 by 1080 gives about 1.78. A zero height yields an infinite or
        /// NaN ratio.
        /// </summary>
        public float aspectRatio
        {
            get
            {
                return screenDimensions.x / screenDimensions.y;
            }
        }
    }

    /// <summary>
    /// Z velocity forced onto every environment particle on each moving frame.
    /// </summary>
    private const float ENVIRONMENT_PARTICLE_SPEED = -500f;
    public GameObject path;
    public GameObject terrainLeft;
    public GameObject terrainRight;
    public GameObject environmentObjectContainer;
    public Light propLight;
    public Light mainLight;
    public Flare mainLightFlare;
    public CameraTransform[] cameraPositions;
    public Camera camera3D;
    public GameObject testGameObject;

    private float movementDuration;
    private float pathSpeed;
    private float terrainSpeed;
    private float startMovementTime;
    /// <summary>
    /// moving gates all per-frame work in Update. dispatched keeps the completion event to one
    /// dispatch per StartWorldMovement call.
    /// </summary>
    private bool moving = false;
    private bool dispatched = false;

    private Material pathMaterial;
    private Material terrainLeftMaterial;
    private Material terrainRightMaterial;

    /// <summary>
    /// Running texture offsets. Update lowers their y by pathSpeed and terrainSpeed on each moving
    /// frame to scroll the textures.
    /// </summary>
    private Vector2 pathMaterialOffset = Vector2.zero;
    private Vector2 terrainMaterialOffset = new Vector2(0.5f, 0f);

    private ParticleSystem environmentParticleSystem;
    /// <summary>
    /// Every spawned prop, moved and wrapped by Update.
    /// </summary>
    private List<EnvironmentObject> environmentObjects = new List<EnvironmentObject>();

    private Texture2D propTexture;
    /// <summary>
    /// Cache filled by GetMaterial, keyed by the prop's material type string.
    /// </summary>
    private Dictionary<string, Material> propMaterials = new Dictionary<string, Material>();

    public SMEnvironment env;

    public void Init(SMEnvironment environment)
    {
        env = environment;
        movementDuration = environment.movementDuration;
        pathSpeed = environment.pathSpeed;
        terrainSpeed = environment.terrainSpeed;

        // Each of these arrays needs at least nine values: position at 0-2, Euler angles at 3-5
        // and scale at 6-8. Shorter arrays throw IndexOutOfRangeException.
        float[] pathCoords = environment.pathCoords;
        float[] leftTerrainCoords = environment.leftTerrainCoords;
        float[] rightTerrainCoords = environment.rightTerrainCoords;

        // UV arrays hold tiling at 0-1 and offset at 2-3.
        float[] pathUVCoords = environment.pathUVCoords;
        float[] terrainUVCoords = environment.terrainUVCoords;

        // The path is raised one unit above its configured y.
        path.transform.localPosition = new Vector3(pathCoords[0], pathCoords[1] + 1, pathCoords[2]);
        path.transform.eulerAngles = new Vector3(pathCoords[3], pathCoords[4], pathCoords[5]);
        path.transform.localScale = new Vector3(pathCoords[6], pathCoords[7], pathCoords[8]);

        terrainLeft.transform.localPosition = new Vector3(leftTerrainCoords[0], leftTerrainCoords[1], leftTerrainCoords[2]);
        terrainLeft.transform.eulerAngles = new Vector3(leftTerrainCoords[3], leftTerrainCoords[4], leftTerrainCoords[5]);
        terrainLeft.transform.localScale = new Vector3(leftTerrainCoords[6], leftTerrainCoords[7], leftTerrainCoords[8]);

        terrainRight.transform.localPosition = new Vector3(rightTerrainCoords[0], rightTerrainCoords[1], rightTerrainCoords[2]);
        terrainRight.transform.eulerAngles = new Vector3(rightTerrainCoords[3], rightTerrainCoords[4], rightTerrainCoords[5]);
        terrainRight.transform.localScale = new Vector3(rightTerrainCoords[6], rightTerrainCoords[7], rightTerrainCoords[8]);

        // Renderer.material gives each renderer its own material instance, so the offsets scrolled
        // in Update affect only these three meshes.
        pathMaterial = path.GetComponent<MeshRenderer>().material;
        terrainLeftMaterial = terrainLeft.GetComponent<MeshRenderer>().material;
        terrainRightMaterial = terrainRight.GetComponent<MeshRenderer>().material;

        Texture2D road = TokenAssetManager.LoadAsset<Texture2D>(environment._image.Id, false);
        pathMaterial.SetTexture("_MainTex", road);
        // The normal map is optional. When it is absent, the _BumpMap offset set in Update just
        // moves whatever texture the material already has.
        if(environment._normalImage != null)
        {
            pathMaterial.SetTexture("_BumpMap", TokenAssetManager.LoadAsset<Texture2D>(environment._normalImage.Id, false));
        }
        pathMaterial.SetTextureScale("_MainTex", new Vector2(pathUVCoords[0], pathUVCoords[1]));
        pathMaterialOffset = new Vector2(pathUVCoords[2], pathUVCoords[3]);
        pathMaterial.SetTextureOffset("_MainTex", pathMaterialOffset);

        // Both terrains reuse the path texture, with their own tiling and offset.
        terrainLeftMaterial.SetTexture("_MainTex", road);
        terrainRightMaterial.SetTexture("_MainTex", road);
        terrainLeftMaterial.SetTextureScale("_MainTex", new Vector2(terrainUVCoords[0], terrainUVCoords[1]));
        terrainRightMaterial.SetTextureScale("_MainTex", new Vector2(terrainUVCoords[0], terrainUVCoords[1]));

        terrainMaterialOffset = new Vector2(terrainUVCoords[2], terrainUVCoords[3]);
        terrainLeftMaterial.SetTextureOffset("_MainTex", terrainMaterialOffset);
        terrainRightMaterial.SetTextureOffset("_MainTex", terrainMaterialOffset);

        propLight.intensity = env.propLightIntensity;
        propLight.color = ColorUtils.GetColorFromHexString(env.propLightColour);
        Vector3 euler = new Vector3(environment.propLightRotation[0], environment.propLightRotation[1], environment.propLightRotation[2]);
        propLight.transform.localRotation = Quaternion.Euler(euler);
        mainLight.flare = environment.hasSunFlare ? mainLightFlare : null;

        // Only this system is kept in a field, because Update rewrites its particle velocities.
        // The background and high-end particles are instantiated and then left alone.
        if (environment._particles != null)
        {
            GameObject particlePrefab = TokenAssetManager.LoadAsset<GameObject>(environment._particles.Id, false);
            GameObject particlesObject = Instantiate(particlePrefab);
            particlesObject.transform.SetParent(transform, false);
            environmentParticleSystem = particlesObject.GetComponent<ParticleSystem>();
        }

        if (environment._backgroundParticles != null)
        {
            GameObject particlePrefab = TokenAssetManager.LoadAsset<GameObject>(environment._backgroundParticles.Id, false);
            GameObject particlesObject = Instantiate(particlePrefab);
            particlesObject.transform.SetParent(transform, false);
        }

        // High-end particles load only when PlatformUtils reports a high-end device.
        if (environment._highEndParticles != null && PlatformUtils.IsHighEndDevice())
        {
            GameObject particlePrefab = TokenAssetManager.LoadAsset<GameObject>(environment._highEndParticles.Id, false);
            GameObject particlesObject = Instantiate(particlePrefab);
            particlesObject.transform.SetParent(transform, false);
        }

        // Fog lives in the global RenderSettings, so these values apply to the whole scene, not
        // just this view.
        RenderSettings.fog = true;
        RenderSettings.fogColor = ColorUtils.GetColorFromHexString(environment.fogColour);
        RenderSettings.fogStartDistance = environment.fogMinDistance;
        RenderSettings.fogEndDistance = environment.fogMaxDistance;

        SetCameraTransformFromAspectRatio();

        // Runs last because prop heights read the path and terrain world positions set above.
        CreateEnvironmentObjects();
    }

    /// <summary>
    /// Picks the camera pose for the current screen ratio. Below the first entry's ratio it uses
    /// the first pose, above the last entry's it uses the last pose, and between two neighbouring
    /// entries it interpolates.
    /// </summary>
    private void SetCameraTransformFromAspectRatio()
    {
        float aspectRatio = (float)ViewUtils.ScreenWidth / (float)ViewUtils.ScreenHeight;

        // Walks adjacent pairs. With fewer than two entries the loop never runs and the camera
        // keeps its scene pose.
        for (int i = 0, cameraPositionsLength = cameraPositions.Length - 1; i < cameraPositionsLength ; i++)
        {
            CameraTransform cameraPosition = cameraPositions[i];
            CameraTransform nextCameraPosition = cameraPositions[i + 1];

            if (i == 0 && aspectRatio < cameraPosition.aspectRatio)
            {
                SetCameraTransform(cameraPosition);
            }
            else if (i == cameraPositionsLength - 1 && aspectRatio > nextCameraPosition.aspectRatio)
            {
                SetCameraTransform(nextCameraPosition);
            }
            else if (aspectRatio >= cameraPosition.aspectRatio && aspectRatio <= nextCameraPosition.aspectRatio)
            {
                SetCameraTransformLerp(aspectRatio, cameraPosition, nextCameraPosition);
            }
        }
    }

    private void SetCameraTransform(CameraTransform cameraPosition)
    {
        camera3D.gameObject.transform.position = cameraPosition.position;
        camera3D.gameObject.transform.rotation = cameraPosition.rotationQuat;
    }

    private void SetCameraTransformLerp(float currentAspectRatio, CameraTransform cameraPosition, CameraTransform nextCameraPosition)
    {
        // 0 at cameraPosition and 1 at nextCameraPosition. Position and rotation are blended with
        // the same factor.
        float ratio = (currentAspectRatio - cameraPosition.aspectRatio) / (nextCameraPosition.aspectRatio - cameraPosition.aspectRatio);
        Quaternion rotationLerp = Quaternion.Lerp(cameraPosition.rotationQuat, nextCameraPosition.rotationQuat, ratio);
        Vector3 positionLerp = Vector3.Lerp(cameraPosition.position, nextCameraPosition.position, ratio);
        camera3D.gameObject.transform.position = positionLerp;
        camera3D.gameObject.transform.rotation = rotationLerp;
    }

    /// <summary>
    /// Scatters props per category along the prop z range. Each category draws its props without
    /// replacement from a bag that refills when empty, so every prop appears once before any
    /// repeats.
    /// </summary>
    private void CreateEnvironmentObjects()
    {
        List<SMEnvironmentProp> props = new List<SMEnvironmentProp>();

        float pathHeight = path.transform.position.y;
        float terrainHeight = terrainRight.transform.position.y;

        foreach (SMEnvironmentCategory category in env._environmentCategories)
        {
            // Toggled before each spawned prop, so the first spawn lands at positive x and later
            // spawns alternate sides. Slots skipped by spawnRate do not toggle it.
            bool flip = true;
            props.Clear();
            props.AddRange(category._environmentProps);

            // distanceBetweenSpawns is truncated and used as the slot count. For example, 10 slots
            // over propMinZ 0 to propMaxZ 100 gives a spacing of 10. A value below 1 truncates to
            // zero and spawns nothing.
            int amountOfSpawns = (int)category.distanceBetweenSpawns;
            float spacing = (env.propMaxZ - env.propMinZ) / amountOfSpawns;
            
            for (int j = 0; j < amountOfSpawns; j++)
            {
                float spawnRate = category.spawnRate;
                // A slot spawns with probability spawnRate. At 0.25, about a quarter of the slots
                // get a prop.
                if (UnityEngine.Random.value > spawnRate)
                {
                    continue;
                }

                // Refills the bag once every prop in it has been drawn.
                if (props.Count == 0)
                {
                    props.AddRange(category._environmentProps);
                }
                int randomProp = UnityEngine.Random.Range(0, props.Count);
                SMEnvironmentProp prop = props[randomProp];
                props.RemoveAt(randomProp);
                flip = !flip;

                float xPos = UnityEngine.Random.Range(prop.minOffset, prop.maxOffset);
                if (flip)
                {
                    xPos *= -1;
                }

                float yPos = category.isOnPath ? pathHeight : terrainHeight;
                // Centred on j*spacing and jittered by up to half a spacing either way. With
                // spacing 10, slot 3 falls in [25, 35).
                float zPos = j * spacing + (UnityEngine.Random.value - 0.5f) * spacing;

                // Assembled as (x, z, y): the slot distance goes in the y component and the height
                // in z. CreateEnvObject then translates the container by these values along the
                // container's own axes.
                Vector3 objectPosition = new Vector3(xPos, zPos, yPos);

                float rotation = 0;
                // Rotation is randomised only when both bounds are nonzero. If either bound is
                // zero, the prop stays unrotated.
                if (Math.Abs(prop.minRotationOffset) > 0.0001f && Math.Abs(prop.maxRotationOffset) > 0.0001f)
                {
                    rotation = UnityEngine.Random.Range(prop.minRotationOffset, prop.maxRotationOffset);
                }

                float speed = category.isOnPath ? pathSpeed : terrainSpeed;
                Material material = GetMaterial(prop.material);

                CreateEnvObject(prop._asset.Id, objectPosition, material, rotation, prop.scale, speed);
            }
        }
    }

    /// <summary>
    /// Returns one material per type string, creating it on first use and caching it for every
    /// later prop.
    /// </summary>
    private Material GetMaterial(string type)
    {
        if (propMaterials.ContainsKey(type))
        {
            return propMaterials[type];
        }

        // The prop texture loads once and is shared by all prop materials.
        if (propTexture == null)
        {
            propTexture = TokenAssetManager.LoadAsset<Texture2D>(env._sideAssetImage.Id, false);
        }

        Material mat;
        // Any type other than "cutout" gets the opaque material, but it is still cached under its
        // own key.
        switch (type)
        {
            case "cutout":
                mat = Resources.Load<Material>("Materials/Battle/EnvironmentObjectCutout");
                break;
            case "opaque":
            default:
                mat = Resources.Load<Material>("Materials/Battle/EnvironmentObjectOpaque");
                break;
        }

        // Resources.Load returns the material asset itself, so the texture is set on that shared
        // asset.
        mat.SetTexture("_MainTex", propTexture);
        propMaterials.Add(type, mat);
        return mat;
    }

    /// <summary>
    /// Projects the right terrain's vertex with the largest world z to screen coordinates.
    /// </summary>
    public Vector3 GetTerrainFurthestVertexScreenPosition()
    {
        GameObject terrain = terrainRight;
        Vector3[] vertices = terrain.GetComponent<MeshFilter>().mesh.vertices;

        // Starting at float.MinValue lets the first vertex always win. A mesh with no vertices
        // projects the world origin.
        float furthestZ = float.MinValue;
        Vector3 gameSpaceFurthestPoint = Vector3.zero;

        for (int i = 0, verticesLength = vertices.Length; i < verticesLength; i++)
        {
            Vector3 worldPoint = terrain.transform.TransformPoint(vertices[i]);
            if (worldPoint.z > furthestZ)
            {
                gameSpaceFurthestPoint = worldPoint;
                furthestZ = worldPoint.z;
            }
        }

        return camera3D.WorldToScreenPoint(gameSpaceFurthestPoint);
    }

    /// <summary>
    /// Restarts the timer and clears dispatched. Calling this again after completion runs the
    /// movement again and dispatches the event again.
    /// </summary>
    public void StartWorldMovement()
    {
        startMovementTime = Time.time;
        moving = true;
        dispatched = false;
    }

    void Update()
    {
        if (moving)
        {
            if (environmentParticleSystem != null)
            {
                // The array gets one slot more than particleCount. GetParticles returns how many
                // particles it copied, and only that many are rewritten and written back.
                ParticleSystem.Particle[] array = new ParticleSystem.Particle[environmentParticleSystem.particleCount+1];
                int num = environmentParticleSystem.GetParticles(array);
                for (int i = 0; i < num; i++)
                {
                    Vector3 velocity = array[i].velocity;
                    velocity.z = ENVIRONMENT_PARTICLE_SPEED;
                    array[i].velocity = velocity;
                }
                environmentParticleSystem.SetParticles(array, num);
            }

            foreach (EnvironmentObject go in environmentObjects)
            {
                // Moves along the container's local y by speed scaled with the path's y scale,
                // once per frame.
                go.gameObject.transform.Translate(new Vector3(0, -go.speed * path.transform.localScale.y, 0));
                // Once a prop passes behind propMinZ, it jumps forward by the full prop range. If
                // it has a mesh renderer, it also scales up from zero over one second, so it
                // appears rather than popping in.
                if (go.gameObject.transform.position.z < env.propMinZ)
                {
                    go.gameObject.transform.Translate(new Vector3(0, env.propMaxZ - env.propMinZ, 0));                    
                    if (go.modelObject.GetComponentInChildren<MeshRenderer>())
                    {
                        go.modelObject.transform.scaleFrom(1f, Vector3.zero);
                    }
                }
            }

            // The offsets decrease each frame. The bump map shares the path offset so the normals
            // stay aligned with the colour texture.
            pathMaterialOffset.y -= pathSpeed;
            terrainMaterialOffset.y -= terrainSpeed;

            pathMaterial.SetTextureOffset("_MainTex", pathMaterialOffset);
            pathMaterial.SetTextureOffset("_BumpMap", pathMaterialOffset);
            terrainLeftMaterial.SetTextureOffset("_MainTex", terrainMaterialOffset);
            terrainRightMaterial.SetTextureOffset("_MainTex", terrainMaterialOffset);

            Vector3 shake = Vector3.zero;
            // A difference of two uniform values, giving a y in (-2, 2) that most often lands near
            // 0. Assigning the position each frame keeps the shake from accumulating and pins the
            // root's x and z to 0.
            shake.y = UnityEngine.Random.value * 2 - UnityEngine.Random.value * 2;

            transform.position = shake;

            // Checked after this frame's movement, so the last frame still scrolls before moving
            // stops.
            if (Time.time - startMovementTime > movementDuration)
            {
                moving = false;
                if (!dispatched)
                {
                    EventManager.DispatchEvent(this, BattleViewEvent.WORLD_MOVEMENT_COMPLETE, null);
                    dispatched = true;
                }
            }
        }
    }

    /// <summary>
    /// Instantiates a container clone with the loaded model as a child, configures the renderer,
    /// places the clone under this view, and registers it for movement in Update.
    /// </summary>
    private void CreateEnvObject(String meshName, Vector3 position, Material material, float rotation, float scale, float speed)
    {
        GameObject newEnvObj = UnityEngine.Object.Instantiate(environmentObjectContainer);
        UnityEngine.Object obj = TokenAssetManager.LoadAsset(meshName, true) as UnityEngine.Object;
        GameObject modelObj;
        // The loaded asset must instantiate as a GameObject with a MeshRenderer, because the lines
        // below use both without checks.
        modelObj = UnityEngine.Object.Instantiate(obj) as GameObject;
        modelObj.layer = LayerMask.NameToLayer("3D Props");
        modelObj.transform.SetParent(newEnvObj.transform, false);

        MeshRenderer modelMesh = modelObj.GetComponent<MeshRenderer>();
        // sharedMaterial lets every prop of a type use the one cached material without
        // per-renderer copies.
        modelMesh.sharedMaterial = material;
        modelMesh.receiveShadows = false;
        modelMesh.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        modelMesh.useLightProbes = false;
        modelMesh.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;

        modelObj.transform.localPosition = Vector3.zero;
        modelObj.transform.localRotation = Quaternion.identity;
        // The prop scale multiplies the model's own prefab scale.
        Vector3 localScale = modelObj.transform.localScale;
        localScale.Scale(new Vector3(scale, scale, scale));
        modelObj.transform.localScale = localScale;
        modelObj.transform.Rotate(0, 0, rotation);

        newEnvObj.name = meshName;
        // Parenting to this view makes the root shake in Update move the props too. Translate then
        // applies position in the container's own space.
        newEnvObj.transform.parent = transform;
        newEnvObj.transform.Translate(position);

        newEnvObj.SetActive(true);

        newEnvObj.transform.localScale = new Vector3(39.37008f, 39.37008f, 39.37008f);

        // Child 0 of the container is kept as the model that Update scales in after a wrap.
        GameObject childModelObject = newEnvObj.gameObject.transform.GetChild(0).gameObject;

        environmentObjects.Add(new EnvironmentObject(newEnvObj, speed, childModelObject));
    }
}

/// <summary>
/// Pairs a spawned container with its per-frame speed and the model child that is scaled in on
/// wrap.
/// </summary>
struct EnvironmentObject
{
    public GameObject gameObject;
    public float speed;
    public GameObject modelObject;

    public EnvironmentObject(GameObject go, float speed, GameObject modelObject)
    {
        gameObject = go;
        this.speed = speed;
        this.modelObject = modelObject;
    }
}
