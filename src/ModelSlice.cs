/*
 * Cuts the model with a plane and keeps the cut following the model as it turns.
 * sliceModelWithPlane places two empty helper objects under the model: a handle off the model's
 * position along the plane normal, and an origin on the plane below it. updateSliceRotation reads
 * the direction between them as the current normal and publishes the plane to all shaders as
 * _PlaneVars. prepareToViewSlice uses the same pair to turn the model, through InteractiveObject,
 * so the cut faces the view. reset removes the helpers and zeroes _PlaneVars.
 */
using UnityEngine;

public class ModelSlice : MonoBehaviour
{
    private GameObject slicePlaneNormal;
    private GameObject planeOrigin;
    public GameObject emptyGO;
    /// <summary>
    /// Reference pose of the model: normals passed to sliceModelWithPlane are treated as relative
    /// to it, and prepareToViewSlice measures roll against it.
    /// </summary>
    private Quaternion initialRotation = Quaternion.Euler(24f, 201f, 0f);
    /// <summary>
    /// While false, updateSliceRotation does nothing, so it can run before any helpers exist, as
    /// Start does.
    /// </summary>
    private bool shouldShowSlice;
    private InteractiveObject interactiveObjectScript;

    public Plane slicePlane;

    // Use this for initialization
    void Start()
    {
        interactiveObjectScript = gameObject.GetComponent<InteractiveObject>();
        updateSliceRotation();

        // Template cloned for both helpers; an empty one is made when none is assigned.
        if (emptyGO == null)
            emptyGO = new GameObject();
    }

    public void sliceModelWithPlane(Plane plane, bool animated)
    {
        Debug.Log("**************************************** sliceModelWithPlane!");

        slicePlane = plane;
        // The previous helpers are dropped so each model has only one pair.
        Destroy(slicePlaneNormal);
        Destroy(planeOrigin);
        
        // Places the handle 2 units along the normal; e.g. position (0,0,0) and normal (0,1,0)
        // give (0,2,0).
        Ray ray = new Ray(transform.position, slicePlane.normal);
        slicePlaneNormal = Instantiate(emptyGO);
        slicePlaneNormal.transform.position = ray.GetPoint(2);
        slicePlaneNormal.transform.parent = transform;

        // Casting back along the negated normal gives the distance to the plane, which puts
        // planeOrigin on the plane directly below the handle, so the vector between them is
        // parallel to the normal.
        Ray normalRay = new Ray(slicePlaneNormal.transform.position, slicePlane.normal * -1);
        float point;
        slicePlane.Raycast(normalRay, out point);

        planeOrigin = Instantiate(emptyGO);
        planeOrigin.transform.position = normalRay.GetPoint(point);
        planeOrigin.transform.parent = transform;
        
        // Turns both world positions about the world origin by the model's rotation relative to
        // initialRotation, carrying a normal given for the reference pose into the current pose.
        slicePlaneNormal.transform.position = transform.rotation * Quaternion.Inverse(initialRotation) * slicePlaneNormal.transform.position;
        planeOrigin.transform.position = transform.rotation * Quaternion.Inverse(initialRotation) * planeOrigin.transform.position;

        shouldShowSlice = true;
        updateSliceRotation();

        if(animated)
            prepareToViewSlice();
    }

    public void updateSliceRotation()
    {
        Debug.Log("**************************************** updateSliceRotation!");

        if (shouldShowSlice)
        {
            // Both helpers are children of the model, so this difference turns with it; dividing
            // by its length gives the unit normal, while slicePlane.distance stays as set.
            Vector3 sliceHandlePosition = slicePlaneNormal.transform.position - planeOrigin.transform.position;
            float sliceHandleMagnitude = sliceHandlePosition.magnitude;
            slicePlane.normal = sliceHandlePosition / sliceHandleMagnitude;

            Vector4 planeVector = new Vector4(slicePlane.normal.x, slicePlane.normal.y, slicePlane.normal.z, slicePlane.distance);
            // Packed as (normal, distance) and negated; e.g. normal (0,1,0), distance 0.5 sends
            // (0,-1,0,-0.5).
            Shader.SetGlobalVector("_PlaneVars", planeVector * -1);

        }
    }

    public void prepareToViewSlice()
    {
        Debug.Log("**************************************** prepareToViewSlice!");

        Vector3 planeNormal = slicePlane.normal;
        Vector3 forwardAxis = new Vector3(0, 0, -1);

        // This rotation, applied after the current one, turns the plane normal onto -Z.
        Quaternion desiredRotation = Quaternion.FromToRotation(planeNormal, forwardAxis) * transform.rotation;
        Quaternion resetRotation = transform.rotation;

        // get the degrees of the transform on the z relative to init rotation
        transform.rotation = initialRotation;
        // The model is posed at initialRotation and then at desiredRotation within this one call;
        // each time LookAt aims planeOrigin at the handle, and its local z angle records the cut's
        // roll in that pose.
        planeOrigin.transform.LookAt(slicePlaneNormal.transform.position);
        float zCurrent = planeOrigin.transform.localRotation.eulerAngles.z;

        // get the degrees of the transform on the z relative to new rotation
        transform.rotation = desiredRotation;
        planeOrigin.transform.LookAt(slicePlaneNormal.transform.position);

        float zDesired = planeOrigin.transform.localRotation.eulerAngles.z;

        // reset rotation
        transform.rotation = resetRotation;

        // rotate back by difference
        Quaternion rollCorrection = Quaternion.Euler(0, 0, -(zDesired - zCurrent));

        // E.g. zCurrent 10 and zDesired 30 give a roll of -20 degrees about z, applied on top of
        // desiredRotation.
        interactiveObjectScript.animateToRotation(rollCorrection * desiredRotation);
    }

    public void reset()
    {
        Debug.Log("**************************************** reset!");

        Destroy(slicePlaneNormal);
        Destroy(planeOrigin);
        shouldShowSlice = false;
        // A zero vector is sent to shaders once no slice is shown.
        Shader.SetGlobalVector("_PlaneVars", Vector4.zero);
    }
}
