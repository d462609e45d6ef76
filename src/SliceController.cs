/*
 * Loads slice planes and points of interest for the heart models from a text asset and turns them
 * into scene objects. readPlanesAsset parses planesText into parallel lists: one
 * SliceMetadataContainer per defect name, each holding SliceMetadata with a plane and POI list for
 * each of the Normal, Defect and Repair models. DefectType values map by position onto display
 * names, which must equal the model names in the text for lookups to succeed. sceneSlicePlanes
 * rereads the asset, picks the data for one defect and model type, and builds SlicePlane objects
 * with instantiated POIs. SlicePlane.updateVisibility then hides or shows those POIs depending on
 * which side of a plane the camera is on.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Each value's integer indexes defectTypeMappings, so both must keep the same order of 26 entries.
/// </summary>
public enum DefectType
{
    AorticValvarStenosis,
    AtrialSeptalDefect,
    ASDInferiorSinusVenosus,
    ASDPrimum,
    ASDSecundum,
    ASDSuperiorSinusVenosus,
    AtrioventricularSeptalDefect,
    CoarctationOfTheAorta,
    EbsteinsAnomaly,
    HypoplasticLeftHeartSyndrome,
    InterruptedAorticArchVentricularSepticDefect,
    PatentDuctusArteriosus,
    PulmonaryAtresia,
    PulmonaryValvarStenosis,
    SingleVentricleAnomalies,
    TetralogyOfFallot,
    TotalAnomalousPulmonaryVenousReturn,
    TranspositionOfTheGreatArteries,
    TricuspidArtresia,
    TruncusArteriosus,
    VascularRings,
    VentricularSeptalDefect,
    VSDInlet,
    VSDMuscular,
    VSDPerimembranous,
    VSDSupracristal
}

/// <summary>
/// The integer value indexes modelTypes and selects which of SliceMetadata's three plane and POI
/// sets is used.
/// </summary>
public enum ModelType
{
    Normal,
    Defect,
    Repair
}

/// <summary>
/// One selectable slice in a scene, holding a plane, its POI objects and flags; a no-slice entry
/// carries only a title and POIs.
/// </summary>
[System.Serializable]
public class SlicePlane
{
    public string title;
    public Vector3 normal;
    public float distance;
    public List<GameObject> interestPoints;
    public bool isDefault;
    /// <summary>
    /// Stays true unless the plane-taking init runs.
    /// </summary>
    public bool isNoSlice = true;
    public SlicePlane() { }

    public void init(string title, Vector3 normal, float distance, bool isDefault)
    {
        this.title = title;
        this.normal = normal;
        this.distance = distance;
        this.isNoSlice = false;

        this.interestPoints = new List<GameObject>();
        this.isDefault = isDefault;
    }

    /// <summary>
    /// Leaves the normal and distance at zero and isDefault false.
    /// </summary>
    public void init(string title, bool isNoSlice)
    {
        this.title = title;
        this.isNoSlice = isNoSlice;

        this.interestPoints = new List<GameObject>();
    }

    /// <summary>
    /// For a real slice, every POI gets the same flag and is hidden when the camera is not on the
    /// normal's side of visibilityPlane; e.g. with normal (0,0,1) and distance 0, a camera at z -5
    /// hides all points and one at z 5 shows them. A no-slice entry instead lets each point check
    /// itself against a default Plane.
    /// </summary>
    public void updateVisibility(Plane visibilityPlane)
    {
        if (isNoSlice)
        {
            Debug.Log("**************************************** isNoSlice Slice Plane ");

            foreach (GameObject point in interestPoints)
            {
                point.GetComponent<InterestPoint>().checkVisibility(new Plane());
            }
        }
        else
        {
            bool sliceSetting = !visibilityPlane.GetSide(Camera.main.transform.position);
            Debug.Log("**************************************** camera position: " + Camera.main.transform.position.ToString("F4"));
            Debug.Log("**************************************** setting visibility: " + sliceSetting);

            foreach (GameObject point in interestPoints)
            {
                point.GetComponent<InterestPoint>().isOutOfSight = sliceSetting;
            }
        }
    }
}

/// <summary>
/// Name, flag and position of one POI, with the position relative to the model it is placed under.
/// </summary>
[System.Serializable]
public class POIMetadata
{
    public string title;
    public Vector3 localPosition;
    public bool enhanced;

    public POIMetadata() { }

    public void init(string title, bool enhanced, Vector3 localPosition)
    {
        this.title = title;
        this.localPosition = localPosition;
        this.enhanced = enhanced;
    }
}

/// <summary>
/// One slice title with a plane, stored as normal and distance, and a POI list for each model type.
/// </summary>
[System.Serializable]
public class SliceMetadata
{
    public string title;

    public bool isDefault;

    public Vector3 normalNormal;
    public float normalDistance;

    public Vector3 defectNormal;
    public float defectDistance;

    public Vector3 repairNormal;
    public float repairDistance;

    public List<POIMetadata> normalPOIMetadata;
    public List<POIMetadata> defectPOIMetadata;
    public List<POIMetadata> repairPOIMetadata;

    public bool isNoSlice;

    public SliceMetadata() { }

    /// <summary>
    /// Both init overloads create all three POI lists, so slices built through them never have null
    /// lists.
    /// </summary>
    public void init(string title, Plane normalPlane, Plane defectPlane, Plane repairPlane, bool isDefault)
    {
        this.title = title;

        normalNormal = normalPlane.normal;
        normalDistance = normalPlane.distance;

        defectNormal = defectPlane.normal;
        defectDistance = defectPlane.distance;

        repairNormal = repairPlane.normal;
        repairDistance = repairPlane.distance;

        normalPOIMetadata = new List<POIMetadata>();
        defectPOIMetadata = new List<POIMetadata>();
        repairPOIMetadata = new List<POIMetadata>();

        this.isDefault = isDefault;
    }

    public void init(string title, bool isNoSlice)
    {
        this.title = title;
        this.isNoSlice = isNoSlice;

        normalPOIMetadata = new List<POIMetadata>();
        defectPOIMetadata = new List<POIMetadata>();
        repairPOIMetadata = new List<POIMetadata>();
    }

    /// <summary>
    /// Packs the plane as (normal x, y, z, distance).
    /// </summary>
    public Vector4 normalVector4()
    {
        return new Vector4(normalNormal.x, normalNormal.y, normalNormal.z, normalDistance);
    }

    public Vector4 defectVector4()
    {
        return new Vector4(defectNormal.x, defectNormal.y, defectNormal.z, defectDistance);
    }

    public Vector4 repairVector4()
    {
        return new Vector4(repairNormal.x, repairNormal.y, repairNormal.z, repairDistance);
    }
}

/// <summary>
/// Slice list for one defect, where sliceNames[i] is the title of sliceDataList[i]; addSliceData
/// keeps the two in step.
/// </summary>
[System.Serializable]
public class SliceMetadataContainer
{
    public List<string> sliceNames;
    public List<SliceMetadata> sliceDataList;

    public SliceMetadataContainer() { }

    /// <summary>
    /// A title already present replaces its entry in place; a new no-slice entry goes to the front
    /// and other new entries go to the end. E.g. starting from [A, B], adding no-slice N gives [N,
    /// A, B], and adding A again replaces index 1.
    /// </summary>
    public void addSliceData(SliceMetadata sliceData)
    {
        int index = sliceNames.IndexOf(sliceData.title);

        if (index != -1)
        {
            sliceDataList[index] = sliceData;
        }
        else
        {
            if (sliceData.isNoSlice)
            {
                sliceNames.Insert(0, sliceData.title);
                sliceDataList.Insert(0, sliceData);
            }
            else
            {
                sliceNames.Add(sliceData.title);
                sliceDataList.Add(sliceData);
            }
        }
    }

    /// <summary>
    /// Must run before addSliceData, which writes to both lists.
    /// </summary>
    public void init()
    {
        sliceNames = new List<string>();
        sliceDataList = new List<SliceMetadata>();
    }

    public int sliceCount()
    {
        return sliceDataList.Count;
    }

    public SliceMetadata[] allSliceData()
    {
        return sliceDataList.ToArray();
    }

    public string[] allSliceNames()
    {
        return sliceNames.ToArray();
    }
}

/// <summary>
/// defectNames[i] names the model whose slices are in sliceContainers[i].
/// </summary>
[System.Serializable]
public class SliceController : ScriptableObject
{
    public List<string> defectNames;
    public List<SliceMetadataContainer> sliceContainers;

    public TextAsset planesText;
    public GameObject poiPrefab;

    /// <summary>
    /// Indexed by (int)DefectType; entries must match the model header names in planesText exactly.
    /// </summary>
    string[] defectTypeMappings = new string[] {    "Aortic Valvar Stenosis",
                                                    "Atrial Septal Defect",
                                                    "ASD Inferior Sinus Venosus",
                                                    "ASD Primum",
                                                    "ASD Secundum",
                                                    "ASD Superior Sinus Venosus",
                                                    "Atrioventricular Septal Defect",
                                                    "Coarctation Of The Aorta",
                                                    "Ebstein's Anomaly",
                                                    "Hypoplastic Left Heart Syndrome",
                                                    "Interrupted Aortic Arch",
                                                    "Patent Ductus Arteriosus",
                                                    "Pulmonary Atresia",
                                                    "Pulmonary Valvar Stenosis",
                                                    "Single Ventricle Anomalies",
                                                    "Tetralogy Of Fallot",
                                                    "Total Anomalous Venous Return",
                                                    "Transposition Of The Great Arteries",
                                                    "Tricuspid Artresia",
                                                    "Truncus Arteriosus",
                                                    "Vascular Rings",
                                                    "Ventricular Septal Defect",
                                                    "VSD Inlet",
                                                    "VSD Muscular",
                                                    "VSD Perimembranous",
                                                    "VSD Supracristal" };

    string[] modelTypes = new string[] {    "Normal",
                                            "Defect",
                                            "Repair"};

    /// <summary>
    /// Returns a copy of defectNames, or null while it is unset.
    /// </summary>
    public string[] getModelNames()
    {
        if (defectNames != null)
            return defectNames.ToArray();
        else
            return null;
    }

    /// <summary>
    /// Matches the exact name, so if a name repeats the first one wins; an unknown name gives null.
    /// </summary>
    public SliceMetadata[] allSliceData(string defectName)
    {
        int index = defectNames.IndexOf(defectName);

        if (index != -1)
        {
            return sliceContainers[index].allSliceData();
        }
        else
        {
            return null;
        }
    }
    public string stringModelRepresentation(DefectType defectType)
    {
        return defectTypeMappings[(int)defectType];
    }

    /// <summary>
    /// E.g. TetralogyOfFallot with Repair gives "Repair - Tetralogy Of Fallot".
    /// </summary>
    public string stringRepresentation(DefectType defectType, ModelType modelType)
    {
        return modelTypes[(int)modelType] + " - " + defectTypeMappings[(int)defectType];
    }

    /// <summary>
    /// Keeps the slices whose POI list for the model type exists; returns null for an unknown
    /// defect or when no slice qualifies.
    /// </summary>
    public SliceMetadata[] sceneSpecificSliceData(DefectType defectType, ModelType modelType)
    {
        string defectName = defectTypeMappings[(int)defectType];

        int index = defectNames.IndexOf(defectName);

        if (index != -1)
        {
            SliceMetadata[] All = sliceContainers[index].allSliceData();
            List<SliceMetadata> sliceDataForModelType = new List<SliceMetadata>();

            // Slices built by readPlanesAsset always have all three lists, so each of them is
            // kept.
            foreach (SliceMetadata sm in All)
            {
                if (modelType == ModelType.Normal && sm.normalPOIMetadata != null)
                {
                    sliceDataForModelType.Add(sm);
                }
                else if (modelType == ModelType.Defect && sm.defectPOIMetadata != null)
                {
                    sliceDataForModelType.Add(sm);
                }
                else if (sm.repairPOIMetadata != null)
                {
                    sliceDataForModelType.Add(sm);
                }
            }

            if (sliceDataForModelType.Count > 0)
            {
                return sliceDataForModelType.ToArray();
            }
            else
            {
                return null;
            }
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Reads planesText and builds the scene's slice planes, each with copies of poiPrefab under the
    /// model, inactive until shown. A defect that the text lacks gives no planes.
    /// </summary>
    public List<SlicePlane> sceneSlicePlanes(DefectType defectType, ModelType modelType, Transform model)
    {
        // Rebuilds defectNames and sliceContainers from the text on every call, replacing whatever
        // they held.
        readPlanesAsset();

        List<SlicePlane> slicePlanes = new List<SlicePlane>();
        SliceMetadata[] sliceData = sceneSpecificSliceData(defectType, modelType);
        if (sliceData == null)
            return slicePlanes;

        foreach (SliceMetadata sm in sliceData)
        {
            // Repair data is the starting choice, replaced below for Normal and Defect.
            Vector4 plane = sm.repairVector4();
            List<POIMetadata> poiMetadata = sm.repairPOIMetadata;
            if (modelType == ModelType.Normal)
            {
                plane = sm.normalVector4();
                poiMetadata = sm.normalPOIMetadata;
            }
            else if (modelType == ModelType.Defect)
            {
                plane = sm.defectVector4();
                poiMetadata = sm.defectPOIMetadata;
            }

            SlicePlane slicePlane = new SlicePlane();
            // No-slice entries ignore the plane values and keep only the title and POIs.
            if (sm.isNoSlice)
                slicePlane.init(sm.title, true);
            else
                slicePlane.init(sm.title, new Vector3(plane.x, plane.y, plane.z), plane.w, sm.isDefault);

            foreach (POIMetadata poim in poiMetadata)
            {
                // Every call creates new POI objects, which the returned planes hold.
                GameObject poi = Instantiate(poiPrefab);
                // The parent is set before localPosition, so the stored coordinates are read
                // relative to model.
                poi.transform.parent = model;
                poi.transform.localPosition = poim.localPosition;
                poi.GetComponent<InterestPoint>().title = poim.title;
                poi.GetComponent<InterestPoint>().enhanced = poim.enhanced;
                poi.SetActive(false);
                slicePlane.interestPoints.Add(poi);
            }

            slicePlanes.Add(slicePlane);
        }

        return slicePlanes;
    }

    /// <summary>
    /// Splits the text on "\n" only, and each marker must match a whole line exactly. A Model
    /// marker starts a new defect named on the next line. A Slice marker has its title on the next
    /// line, its normal, defect and repair planes 5, 9 and 13 lines below, and "true" 14 lines
    /// below for the default slice. A NoSlice marker has only a title. Each POI marker has a title,
    /// "true" for enhanced, and a tab-separated position on the next three lines.
    /// </summary>
    public void readPlanesAsset()
    {
        defectNames = new List<string>();
        sliceContainers = new List<SliceMetadataContainer>();

        string[] splitText = planesText.text.Split("\n"[0]);

        string currentDefect = string.Empty;

        string currentSlice = string.Empty;

        SliceMetadataContainer currContainer = null;
        // Slice and NoSlice entries attach to the latest Model marker, and POI entries to the
        // latest Slice or NoSlice, so each needs one of those above it.
        SliceMetadata currSliceData = null;
        for (int i = 0; i < splitText.Length; i++)
        {
            if (splitText[i] == "/-/-/-/-/Model/-/-/-/-/")
            {
                currContainer = new SliceMetadataContainer();
                currContainer.init();

                currentDefect = splitText[i + 1];
                // A repeated name is added again, and later lookups find only the first.
                defectNames.Add(currentDefect);

                sliceContainers.Add(currContainer);
            } 
            else if (splitText[i] == "/-/-/-/-/Slice/-/-/-/-/")
            {
                currentSlice = splitText[i + 1];

                Plane normalPlane = parsePlane(splitText[i + 5].Split("\t"[0]));

                Plane defectPlane = parsePlane(splitText[i + 9].Split("\t"[0]));

                Plane repairPlane = parsePlane(splitText[i + 13].Split("\t"[0]));

                // Any value other than exactly "true" means not default.
                bool isDefault = (splitText[i + 14] == "true");

                currSliceData = new SliceMetadata();
                currSliceData.init(currentSlice, normalPlane, defectPlane, repairPlane, isDefault);

                // A title already used within the same model replaces the earlier slice.
                currContainer.addSliceData(currSliceData);
            }
            else if (splitText[i] == "/-/-/-/-/NoSlice/-/-/-/-/")
            {
                currentSlice = splitText[i + 1];

                currSliceData = new SliceMetadata();
                currSliceData.init(currentSlice, true);

                currContainer.addSliceData(currSliceData);
            }
            else if (splitText[i] == "/-/-/-/-/NormalPOI/-/-/-/-/")
            {
                string poiName = splitText[i + 1];

                bool enhanced = splitText[i + 2] == "true";

                // Three tab-separated coordinates, parsed with the invariant culture.
                Vector3 localPosition = parseVector(splitText[i + 3].Split("\t"[0]));

                POIMetadata poim = new POIMetadata();

                poim.init(poiName, enhanced, localPosition);

                currSliceData.normalPOIMetadata.Add(poim);
            }
            else if (splitText[i] == "/-/-/-/-/DefectPOI/-/-/-/-/")
            {
                string poiName = splitText[i + 1];

                bool enhanced = splitText[i + 2] == "true";

                Vector3 localPosition = parseVector(splitText[i + 3].Split("\t"[0]));

                POIMetadata poim = new POIMetadata();

                poim.init(poiName, enhanced, localPosition);

                currSliceData.defectPOIMetadata.Add(poim);
            }
            else if (splitText[i] == "/-/-/-/-/RepairPOI/-/-/-/-/")
            {
                string poiName = splitText[i + 1];

                bool enhanced = splitText[i + 2] == "true";

                Vector3 localPosition = parseVector(splitText[i + 3].Split("\t"[0]));

                POIMetadata poim = new POIMetadata();

                poim.init(poiName, enhanced, localPosition);

                currSliceData.repairPOIMetadata.Add(poim);
            }   
        }
    }

    /// <summary>
    /// Reads x, y and z from the first three fields with '.' decimals in every culture; any further
    /// fields are ignored.
    /// </summary>
    Vector3 parseVector(string[] vectorString)
    {
        return new Vector3(float.Parse(vectorString[0], CultureInfo.InvariantCulture), float.Parse(vectorString[1], CultureInfo.InvariantCulture), float.Parse(vectorString[2], CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Four tab-separated fields: the normal x, y, z, then the distance, with dotted decimals in
    /// every culture.
    /// </summary>
    Plane parsePlane(string[] planeString)
    {
        return new Plane(new Vector3(float.Parse(planeString[0], CultureInfo.InvariantCulture), float.Parse(planeString[1], CultureInfo.InvariantCulture), float.Parse(planeString[2], CultureInfo.InvariantCulture)), float.Parse(planeString[3], CultureInfo.InvariantCulture));
    }
}
