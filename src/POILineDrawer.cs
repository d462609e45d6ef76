/*
 * Draws connector lines for the current interest points with GL, straight after the camera
 * renders. Each frame it asks the IOSCommunicator for the points; that component is found by tag
 * once, in Start. For every InterestPoint not out of sight, it joins the start and end screen
 * positions with three white segments.
 */
using System.Collections.Generic;
using UnityEngine;

public class POILineDrawer : MonoBehaviour
{
    public Material glMat;
    private IOSCommunicator iOSCommunicator;

    // Use this for initialization
    void Start()
    {
        // An object tagged IOSCommunicator must exist when Start runs.
        iOSCommunicator = GameObject.FindGameObjectWithTag("IOSCommunicator").GetComponent<IOSCommunicator>();
    }

    /// <summary>
    /// Unity calls this only for a component on a camera, after that camera renders.
    /// </summary>
    void OnPostRender()
    {
        List<GameObject> interestPointGOs = iOSCommunicator.getCurrentInterstPoints();

        if (interestPointGOs != null && interestPointGOs.Count > 0)
        {
            GL.PushMatrix();
            glMat.SetPass(0);
            GL.LoadIdentity();
            // Sets the modelview to the main camera's world-to-camera matrix, so the world-space
            // vertices below go through the view transform.
            GL.MultMatrix(Camera.main.cameraToWorldMatrix.inverse);
            // GL.LINES pairs vertices in order: every two Vertex calls make one segment.
            GL.Begin(GL.LINES);
            GL.Color(Color.white);

            foreach (GameObject ipGO in interestPointGOs)
            {
                InterestPoint ip = ipGO.GetComponent<InterestPoint>();

                if (!ip.isOutOfSight)
                {
                    // The z of each screen vector is the depth from the camera that
                    // ScreenToWorldPoint uses.
                    Vector3 firstLineVector = Camera.main.ScreenToWorldPoint(ip.startScreenVector);
                    GL.Vertex(firstLineVector);

                    Vector3 secondLineVector = Camera.main.ScreenToWorldPoint(ip.endScreenVector);
                    GL.Vertex(secondLineVector);

                    // The second and third segments repeat the first one pixel above and below in
                    // screen y, so the line is about three pixels thick; e.g. a start at y 200
                    // gives rows 200, 201 and 199.
                    Vector3 thirdLineVector = ip.startScreenVector;
                    thirdLineVector.y += 1f;
                    thirdLineVector = Camera.main.ScreenToWorldPoint(thirdLineVector);
                    GL.Vertex(thirdLineVector);

                    Vector3 fourthLineVector = ip.endScreenVector;
                    fourthLineVector.y += 1f;
                    fourthLineVector = Camera.main.ScreenToWorldPoint(fourthLineVector);
                    GL.Vertex(fourthLineVector);

                    Vector3 fifthLineVector = ip.startScreenVector;
                    fifthLineVector.y -= 1f;
                    fifthLineVector = Camera.main.ScreenToWorldPoint(fifthLineVector);
                    GL.Vertex(fifthLineVector);

                    Vector3 sixthLineVector = ip.endScreenVector;
                    sixthLineVector.y -= 1f;
                    sixthLineVector = Camera.main.ScreenToWorldPoint(sixthLineVector);
                    GL.Vertex(sixthLineVector);



                }
            }

            GL.End();
            GL.PopMatrix();
        }
    }
}
