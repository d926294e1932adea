/*
 * Loads a map with city ground and building prefabs, then each frame keeps a level-dependent
 * number of walking residents in the scene and handles camera input. CheckResident rebuilds the
 * candidate list from two XML files whenever the level changes, pairing each resident with its
 * path node. ResidentGenerator then spawns random candidates up to the level's cap and retires one
 * arrived walker per frame. Start must run before the first Update, because it sets city and anim,
 * which spawning and the level animation use. The middle mouse button pans, the right button
 * tilts, the wheel zooms and Space resets the view.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TestNPCClass
{
    using System.Linq;
    using System.Xml;

    /// <summary>
    /// Holds one resident's XML attributes, its matched path node and, while it walks, its live
    /// ResidentsFSM.
    /// </summary>
    public class CResident
    {
        private string resident_ID;
        private string path_ID;
        private string ai_ID;
        private float ai_Speed;
        private XmlNode pathdata;

        /// <summary>
        /// Null while the resident is not in the scene; ResidentGenerator picks only entries where
        /// this is null.
        /// </summary>
        public ResidentsFSM npc { get; set; }
        public string residentID { get { return resident_ID; } }
        public string pathID { get { return path_ID; } }
        public string modelID { get { return ai_ID; } }
        public float speed { get { return ai_Speed; } }
        public XmlNode pathNode { get { return pathdata; } }

        public CResident(string resident_ID, string path_ID, string model_ID, float speed, XmlNode pathNode)
        {
            this.resident_ID = resident_ID;
            this.path_ID = path_ID;
            this.ai_ID = model_ID;
            this.ai_Speed = speed;
            this.pathdata = pathNode;
        }
    }
}

public class TestNPC : MonoBehaviour {
    private GameObject city;
    private Animator anim;
    public GameObject map;

    public Camera camera;
    public GameObject panel;

    /// <summary>
    /// Values start at 1, so casting to int matches the city_level attribute read from the resident
    /// XML.
    /// </summary>
    public enum CITYLEVEL { CITYLEVEL_LEVEL_1 = 1, CITYLEVEL_LEVEL_2, CITYLEVEL_LEVEL_3, CITYLEVEL_LEVEL_4 };
    public CITYLEVEL cityLevel = CITYLEVEL.CITYLEVEL_LEVEL_1;
    /// <summary>
    /// The level last applied; Update compares it with cityLevel so that rebuilding and animation
    /// happen once per change.
    /// </summary>
    private CITYLEVEL preCityLevel = CITYLEVEL.CITYLEVEL_LEVEL_1;
    private List<TestNPCClass.CResident> residentList = new List<TestNPCClass.CResident>();
    private int maxResidentCount;
    private int residentCount;
    /// <summary>
    /// Slot of the walker most recently retired, which the next random pick skips; -1 means no slot
    /// is skipped.
    /// </summary>
    private int preIndex;

    private Vector2 preMousePose = Vector2.zero;

    /// <summary>
    /// Destroys every live walker before clearing the list, so no spawned object is left behind
    /// when the level changes.
    /// </summary>
    private void CheckResident()
    {
        foreach (var resident in residentList)
        {
            if (null != resident.npc)
            {
                Destroy(resident.npc.gameObject);
            }
            resident.npc = null;
        }
        residentList.Clear();

        string path = Application.dataPath + "/AI Path Tool/Xml";
        System.Xml.XmlDocument residentXML = new System.Xml.XmlDocument();
        residentXML.Load(path + "/CityResident.xml");
        System.Xml.XmlDocument tileXML = new System.Xml.XmlDocument();
        tileXML.Load(path + "/PathType.xml");
        System.Xml.XmlNode residentNode = residentXML.SelectSingleNode("Resident");
        System.Xml.XmlNode pathNode = tileXML.SelectSingleNode("Resident");
        foreach (System.Xml.XmlNode node in residentNode)
        {
            if ((int)cityLevel == int.Parse(node.Attributes["city_level"].Value))
            {
                string pathID = node.Attributes["path_id"].Value;
                System.Xml.XmlNode cPathNode = null;
                // There is no break, so if several path entries share the ID the last one wins,
                // and if none match the path node stays null.
                foreach (System.Xml.XmlNode value in pathNode.ChildNodes)
                {
                    if (pathID == value.Attributes["path_id"].Value)
                    {
                        cPathNode = value;
                    }
                }
                residentList.Add(new TestNPCClass.CResident(node.Attributes["resident_id"].Value, pathID, node.Attributes["model_id"].Value, float.Parse(node.Attributes["speed"].Value), cPathNode));
            }
        }

        // Sets the cap on walkers shown at once; for example, level 3 allows 4 even if more
        // residents are listed.
        switch (cityLevel)
        {
            case CITYLEVEL.CITYLEVEL_LEVEL_1: maxResidentCount = 2; break;
            case CITYLEVEL.CITYLEVEL_LEVEL_2: maxResidentCount = 3; break;
            case CITYLEVEL.CITYLEVEL_LEVEL_3: maxResidentCount = 4; break;
            case CITYLEVEL.CITYLEVEL_LEVEL_4: maxResidentCount = 5; break;
        }
        residentCount = 0;
        preIndex = -1;
    }

    private void ResidentGenerator()
    {
        if (null != residentList && 0 < residentList.Count)
        {
            // Clamping already limits the target to the list size: with 3 candidates and a cap of
            // 5, the target is 3.
            int loopCount = Mathf.Clamp(residentList.Count, 0, maxResidentCount);
            loopCount = loopCount > residentList.Count ? residentList.Count : loopCount;
            // Draws random indices until the target is met; a draw that hits the skipped slot or
            // an occupied entry just retries.
            while (residentCount < loopCount)
            {
                int index = Random.Range(0, residentList.Count);
                if (preIndex != index && null == residentList[index].npc)
                {
                    residentCount++;
                    ResidentsFSM npc = (Instantiate(Resources.Load<GameObject>("Prefab/Resident/" + residentList[index].modelID)) as GameObject).AddComponent<ResidentsFSM>();
                    npc.gameObject.name = residentList[index].residentID;
                    Function.AttachChild(city, npc.gameObject);
                    npc.Init(residentList[index].pathNode, residentList[index].speed, residentList[index].modelID);
                    residentList[index].npc = npc;
                }
            }
            // Retires at most one arrived walker per frame and lowers the count, so the next
            // frame's loop spawns a replacement.
            for(int i=0; i<residentList.Count; ++i)
            {
                if(null != residentList[i].npc && residentList[i].npc.isArrival)
                {
                    Destroy(residentList[i].npc.gameObject);
                    residentList[i].npc = null;
                    // When every candidate is shown at once, the retired slot is the only free
                    // one, so skipping it would stop the spawn loop from ever reaching its target.
                    if(loopCount != residentList.Count)
                    {
                        preIndex = i;
                    }
                    residentCount--;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Fires the Animator trigger for the current level; anim comes from CityObject, which Start
    /// assigns.
    /// </summary>
    public void CityLevelChange()
    {
        switch(cityLevel)
        {
            case CITYLEVEL.CITYLEVEL_LEVEL_1: anim.SetTrigger("DevelopLevel1"); break;
            case CITYLEVEL.CITYLEVEL_LEVEL_2: anim.SetTrigger("DevelopLevel2"); break;
            case CITYLEVEL.CITYLEVEL_LEVEL_3: anim.SetTrigger("DevelopLevel3"); break;
            case CITYLEVEL.CITYLEVEL_LEVEL_4: anim.SetTrigger("DevelopLevel4"); break;
        }
    }

    void Start()
    {
        map = Instantiate(Resources.Load("AI Path Only")) as GameObject;
        Function.AttachChild(panel, map);
        camera.transform.parent.position = map.transform.position;
        camera.orthographic = true;
        camera.orthographicSize = 6f;
        city = Function.FindChild(map, "City");

        string path = "Assets/_Renewal/Resources_AssetBundle/Prefab/City/Season1/";
        GameObject temp = Instantiate(Resources.LoadAssetAtPath<GameObject>(path + "CityGround.Prefab")) as GameObject;
        temp.name = "CityGround";
        Function.AttachChild(city, temp);
        temp = Instantiate(Resources.LoadAssetAtPath<GameObject>(path + "CityObject.Prefab")) as GameObject;
        temp.name = "CityObject";
        Function.AttachChild(city, temp);
        anim = temp.GetComponent<Animator>();

        CheckResident();
        CityLevelChange();
        preCityLevel = cityLevel;
    }

    void Update()
    {
        if(preCityLevel != cityLevel)
        {
            CheckResident();
            CityLevelChange();
            preCityLevel = cityLevel;
        }

        ResidentGenerator();

        if(Input.GetKeyDown(KeyCode.Space))
        {
            camera.orthographicSize = 6f;
            map.transform.eulerAngles = Vector3.zero;
            // Moves the camera rig back 10 units along z from the map after resetting zoom and
            // tilt.
            camera.transform.parent.position = map.transform.position - Vector3.forward * 10f;
        }

        if(Input.GetMouseButtonDown(2))
        {
            preMousePose = Input.mousePosition;
        }

        if(Input.GetMouseButton(2))
        {
            // Only the drag direction is used, not its length. Speed is 30 × (size / 8) units per
            // second, so it is 30 at size 8 and 15 at size 4.
            Vector2 value = (preMousePose - (Vector2)Input.mousePosition).normalized;
            camera.transform.parent.position += (Vector3)value * Time.smoothDeltaTime * 10f * (camera.orthographicSize / 8f) * 3f;
            preMousePose = Input.mousePosition;
        }

        if(Input.GetMouseButtonDown(1))
        {
            preMousePose = Input.mousePosition;
        }
        if(Input.GetMouseButton(1))
        {
            Vector2 value = (preMousePose - (Vector2)Input.mousePosition).normalized;
            map.transform.eulerAngles += new Vector3(-value.y, 0f, -value.x) * Time.smoothDeltaTime * 50f;
            // Clamps the tilt around x to 1–80 degrees, read through localEulerAngles, and keeps y
            // at zero.
            map.transform.eulerAngles = new Vector3(Mathf.Clamp(map.transform.localEulerAngles.x, 1f, 80f), 0f, map.transform.eulerAngles.z);
            preMousePose = Input.mousePosition;
        }

        // Each wheel tick changes the size by 0.5 within 1–8; a smaller size zooms in.
        if (0f > Input.GetAxis("Mouse ScrollWheel"))
        {
            camera.orthographicSize += 0.5f;
            camera.orthographicSize = Mathf.Clamp(camera.orthographicSize, 1f, 8f);
        }
        if (0f < Input.GetAxis("Mouse ScrollWheel"))
        {
            camera.orthographicSize -= 0.5f;
            camera.orthographicSize = Mathf.Clamp(camera.orthographicSize, 1f, 8f);
        }
    }
}
