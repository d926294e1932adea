/*
 * Static helpers for a Unity and NGUI client. They wrap JsonFx reading and writing, map XML
 * attributes onto properties, build and reparent GameObjects, find objects by name, drive UISlider
 * progress bars and their labels, map points between 3D and UI cameras, and format countdowns,
 * money and comma-separated floats. The recursive name search (Find and FindChild) ties most of it
 * together: AttachChild uses it to spot duplicates, SystemMessage to reuse its popup, and the
 * progress bar methods to reach their labels. Lookups match exact names, so instantiated objects
 * are found by their Unity "(Clone)" suffix.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Xml;
using System.Linq;

public static class Function
{
    /// <summary>
    /// Any exception from JsonFx is swallowed, so the caller gets an empty string and cannot tell a
    /// failed write from one that produced nothing.
    /// </summary>
    public static string JsonSerialize(System.Object json)
    {
        try
        {
            return Pathfinding.Serialization.JsonFx.JsonWriter.Serialize(json);
        }
        catch
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Null, empty or unparsable input falls back to whatever JsonFx builds from an empty object
    /// "{}".
    /// </summary>
    public static T JsonDeserialize<T>(string json) where T : class
    {
        try
        {
            if (json == null || string.Empty.Equals(json))
            {
                T dataNull = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<T>("{}");
                return (T)Convert.ChangeType(dataNull, typeof(T));
            }

            T data = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<T>(json);
            // Convert.ChangeType returns the object unchanged when its runtime type is exactly T
            // and returns null for null.
            return (T)Convert.ChangeType(data, typeof(T));
        }
        catch
        {
            // This fallback sits inside the catch block, so an exception thrown here reaches the
            // caller.
            T dataNull = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<T>("{}");
            return (T)Convert.ChangeType(dataNull, typeof(T));
        }
    }

    /// <summary>
    /// Accepts a single JSON object or a JSON array and always wraps the result in a list. For
    /// example, "{...}" gives one element and "[{...},{...}]" gives two. Null or empty input gives
    /// an empty list, but a parse error logs and returns null, so callers must handle both.
    /// </summary>
    public static List<T> JsonDeserializeList<T>(string json) where T : class
    {
        try
        {
            if (json == null || string.Empty.Equals(json))
            {
                return new List<T>();
            }

            List<T> dataList = new List<T>();
            // Only the first character picks the array path, and the input is not trimmed before
            // this check.
            if (!json[0].Equals('['))
            {
                T data = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<T>(json);
                dataList.Add(data);
            }
            else
            {
                T[] tempDataList = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<T[]>(json);
                // Count() here is the LINQ extension on the array and equals its Length.
                for (int i = 0; i < tempDataList.Count(); i++)
                {
                    dataList.Add(tempDataList[i]);
                }
            }

            return dataList;
        }
        catch
        {
            Debug.Log("Deserialize error");
            return null;
        }
    }

    /**
     * Generic type으로 주어지는 class내의 변수명과 동일한 문자열이
     * xml element의 attribute로 존재하며
     * attribute의 값 xml을 list로 만들어서 반환합니다.
     */
    public static List<T> XmlDeserialize<T>(string xml, string iteratorNodePath) where T : class
    {
        // LoadXml throws on malformed XML and nothing here catches it. T needs a public
        // parameterless constructor for Activator.CreateInstance.
        List<T> dataList = new List<T>();
        XmlDocument xd = new XmlDocument();
        xd.LoadXml(xml);

        dataList.Clear();

        // iteratorNodePath is an XPath expression; for example, "//item" selects every item
        // element, and each match yields one T in document order.
        XmlNodeList nodes = xd.SelectNodes(iteratorNodePath);

        for (int nodeCount = 0; nodeCount < nodes.Count; nodeCount++)
        {
            XmlNode node = nodes[nodeCount];
            T productData = (T)Activator.CreateInstance(typeof (T));


            // Only public properties are visited, and each is matched to an attribute by exact,
            // case-sensitive name.
            foreach (PropertyInfo propertyInfo in typeof(T).GetProperties())
            {
                object value = Activator.CreateInstance(typeof (T));
                if (null != node.Attributes[propertyInfo.Name])
                {
                    //element의 attribute name으로 적혀 있는 value를 가져옴.
                    value = node.Attributes[propertyInfo.Name].InnerText;

                    // 프로퍼티 타입이 bool인 경우
                    if (propertyInfo.PropertyType == typeof(bool))
                    {
                        // Bool attributes must be numeric: "1" becomes 1, which ChangeType turns
                        // into true, and "0" becomes false. Text such as "true" makes
                        // Convert.ToInt32 throw a FormatException.
                        value = Convert.ToInt32(value);
                    }

                    // ChangeType parses strings with the current culture, so an attribute like
                    // "1.5" for a float property depends on the culture's decimal separator.
                    propertyInfo.SetValue(productData,    // 프로퍼티를 설정할 인스턴스
                                          Convert.ChangeType(
                                                value,             // 설정될 값
                                                propertyInfo.PropertyType),
                                          null                     // 색인된 프로퍼티를 설정하는 경우가 아니면 null
                                            );

                }
                else
                {
                    // When the attribute is missing, a null value gives reference-type properties
                    // null and gives value-type properties their default, such as 0 or false.
                    propertyInfo.SetValue(productData,    // 프로퍼티를 설정할 인스턴스
                                          null,             // 설정될 값
                                          null             // 색인된 프로퍼티를 설정하는 경우가 아니면 null
                                            );
                }
            }
            dataList.Add(productData);
        }

        return dataList;
    }

    /// <summary>
    /// Returns the first Description attribute text of the enum member, or its name if it has none.
    /// The value must be a single defined member, because GetField looks the member up by the
    /// ToString text and fi is dereferenced without a check.
    /// </summary>
    public static string GetEnumDescription(Enum value)
    {
        FieldInfo fi = value.GetType().GetField(value.ToString());

        DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

        if (attributes != null && attributes.Length > 0)
            return attributes[0].Description;
        else
            return value.ToString();
    }

    /// <summary>
    /// Duplicate checking is on in this overload, so if the parent's subtree already holds an
    /// object with the clone's name, the new copy is destroyed and the existing one is reactivated.
    /// </summary>
    public static void AddChild(GameObject parent, GameObject prefabChild)
    {
        GameObject child = (GameObject)UnityEngine.Object.Instantiate(prefabChild);
        AttachChild(parent, child);
    }

    public static void AddChild(GameObject parent, GameObject prefabChild, bool duplicationCheck)
    {
        GameObject child = (GameObject)UnityEngine.Object.Instantiate(prefabChild);
        AttachChild(parent, child, duplicationCheck);
    }

    public static void AttachChild(GameObject parent, GameObject child)
    {
        AttachChild(parent, child, true);
    }

    /// <summary>
    /// FindChild searches the parent itself and its whole subtree by name. Unity's Destroy is
    /// deferred to the end of the frame, so the discarded child still exists for the rest of this
    /// frame.
    /// </summary>
    public static void AttachChild(GameObject parent, GameObject child, bool duplicationCheck)
    {
        if (duplicationCheck)
        {
            if (FindChild(parent, child.name) != null)
            {
                FindChild(parent, child.name).gameObject.SetActive(true);
                UnityEngine.Object.Destroy(child);
            }
            else
            {
                AttachChildProcess(parent, child);
            }
        }
        else
        {
            AttachChildProcess(parent, child);
        }
    }

    /// <summary>
    /// Assigning transform.parent keeps the child's world pose by rewriting its local values.
    /// Saving and restoring the local values instead keeps the prefab's layout relative to the new
    /// parent. For example, a prefab at local (0,0,0) under a parent at world (5,0,0) ends at world
    /// (5,0,0).
    /// </summary>
    private static void AttachChildProcess(GameObject parent, GameObject child)
    {
        Vector3 originLocalPosition = child.transform.localPosition;
        Quaternion originLocalRotation = child.transform.localRotation;
        Vector3 originLocalScale = child.transform.localScale;

        child.transform.parent = parent.transform;

        child.transform.localPosition = originLocalPosition;
        child.transform.localRotation = originLocalRotation;
        child.transform.localScale = originLocalScale;
    }

    /// <summary>
    /// When a popup clone already exists anywhere in the scene, it is reactivated in place and
    /// keeps its current parent; the parent argument is used only for a newly created popup.
    /// </summary>
    public static void SystemMessage(GameObject parent, string messageStr)
    {
        ClientManager.Instance.Log(messageStr);

        GameObject systemMessageObject;

        if(Find("UIPopupSystemMessage(Clone)") != null)
        {
            systemMessageObject = Find("UIPopupSystemMessage(Clone)").gameObject;
            systemMessageObject.SetActive(true);
            FindChild(systemMessageObject, "LabelMessage").GetComponent<UILabel>().text = messageStr;
        }
        else
        {
            // A later call finds this popup only if its instantiated name is exactly
            // "UIPopupSystemMessage(Clone)".
            systemMessageObject = (GameObject)UnityEngine.Object.Instantiate(ClientManager.Instance.systemMessage);
            FindChild(systemMessageObject, "LabelMessage").GetComponent<UILabel>().text = messageStr;

            AttachChild(parent, systemMessageObject);
        }
    }

    /// <summary>
    /// Unlike the other overload, this one always replaces the popup: any existing one is removed
    /// and the given prefab is instantiated fresh.
    /// </summary>
    public static void SystemMessage(GameObject parent, UnityEngine.Object child, string message)
    {
        GameObject tempObject = Find("UIPopupSystemMessage(Clone)");

        if (tempObject != null)
        {
            // Destroy is deferred, so detaching first takes the old popup out of the parent's
            // subtree now. Otherwise AttachChild's name check could still find it and destroy the
            // new copy instead.
            tempObject.transform.parent = null;
            UnityEngine.Object.Destroy(tempObject);
        }

        GameObject childObject = (GameObject)UnityEngine.Object.Instantiate(child);
        FindChild(childObject, "LabelMessage").GetComponent<UILabel>().text = message;
        AttachChild(parent, childObject);
    }

    /// <summary>
    /// A user_index of zero or less counts as not signed in: the method loads "PatchScene" and
    /// returns false.
    /// </summary>
    public static bool userAuthentication()
    {
        if (ElhazData.userDataRenewal.data.user_index <= 0)
        {
            Application.LoadLevel("PatchScene");

            return false;
        }

        return true;
    }

    /// <summary>
    /// Switches the bar to its maxed state: the level label shows the level, "LabelMaxText" shows
    /// "Max", and every other active UILabel under the bar is hidden. GetComponentsInChildren skips
    /// labels that are already inactive.
    /// </summary>
    public static void ProgressBarMaxinum(GameObject progressBar, int levelValue)
    {
        UILabel[] labels = progressBar.GetComponentsInChildren<UILabel>();

        foreach (UILabel label in labels)
        {
            if ("LabelLevelValue".Equals(label.name))
                label.text = levelValue.ToString();
            else if ("LabelMaxText".Equals(label.name))
                label.text = "Max";
            else
                label.gameObject.SetActive(false);
        }

        UILabel labelLevel = Function.FindChild(progressBar, "LabelLevelValue").GetComponent<UILabel>();
    }

    /// <summary>
    /// The bar must contain an object named "LabelLevelValue", because the FindChild result is
    /// dereferenced directly. The slider and value labels are then handled by the three-argument
    /// overload.
    /// </summary>
    public static void ProgressBar(GameObject progressBar, int levelValue, int currentValue, int maxValue)
    {
        UILabel labelCurrentLevel = Function.FindChild(progressBar, "LabelLevelValue").GetComponent<UILabel>();
        labelCurrentLevel.text = levelValue.ToString();

        ProgressBar(progressBar, currentValue, maxValue);
    }

    public static void ProgressBar(GameObject progressBar, int levelValue, int currentValue, int maxValue, float percent)
    {
        // The null check covers only a missing UILabel; FindChild's result has already been
        // dereferenced.
        UILabel labelCurrentLevel = Function.FindChild(progressBar, "LabelLevelValue").GetComponent<UILabel>();

        if (null != labelCurrentLevel)
        {
            labelCurrentLevel.text = levelValue.ToString();
        }

        ProgressBar(progressBar, currentValue, maxValue, percent);
    }

    /// <summary>
    /// The most defensive overload: the bar, the slider and every label are checked for null before
    /// use. For example, 30 of 120 sets the slider to 0.25 and LabelProgress to "25%".
    /// </summary>
    public static void ProgressBar(GameObject progressBar, int currentValue, int maxValue)
    {
        if (null != progressBar)
        {
            UISlider sliderBar = progressBar.GetComponent<UISlider>();

            if (null !=  sliderBar)
            {
                // Values below 1 set the slider to 0 without dividing. A maxValue of 0 does not
                // throw, because float division yields Infinity.
                if (currentValue < 1)
                {
                    sliderBar.sliderValue = 0;
                }
                else
                {
                    float percent = (float)currentValue / (float)maxValue;
                    sliderBar.sliderValue = percent;
                }
            }

            GameObject child = Function.FindChild(progressBar, "LabelCurrentValue");

            if (null != child)
            {
                UILabel label = child.GetComponent<UILabel>();

                if (null != label)
                {
                    label.text = currentValue.ToString();
                }
            }

            child = Function.FindChild(progressBar, "LabelMaxValue");

            if (null != child)
            {
                UILabel label = child.GetComponent<UILabel>();

                if (null != label)
                {
                    label.text = maxValue.ToString();
                }
            }

            child = Function.FindChild(progressBar, "LabelProgress");

            if (null != child)
            {
                UILabel label = child.GetComponent<UILabel>();

                if (null != label)
                {
                    // The label is computed separately from the slider and rounded to one decimal:
                    // 1 of 3 shows "33.3%". If both values are 0, the result is NaN and the label
                    // reads "NaN%".
                    float percent = (float)currentValue / (float)maxValue;
                    label.text = System.Math.Round((percent * 100), 1).ToString() + "%";
                }
            }
        }
    }

    /// <summary>
    /// Here percent is on a 0–100 scale: the slider gets percent / 100 and the label shows percent
    /// rounded. For example, 45.67 gives a slider of 0.4567 and "45.7%". The bar must carry a
    /// UISlider, since it is not null-checked.
    /// </summary>
    public static void ProgressBar(GameObject progressBar, int currentValue, int maxValue, float percent)
    {
        if(currentValue < 1)
        {
            progressBar.GetComponent<UISlider>().sliderValue = 0;
        }
        else
        {
            progressBar.GetComponent<UISlider>().sliderValue = percent / 100;
        }

        GameObject child = Function.FindChild(progressBar, "LabelCurrentValue");   

            // if(child) uses Unity's Object-to-bool conversion, which is false for null or
            // destroyed objects.
            if(child)
            {
            UILabel label = child.GetComponent<UILabel>();

                if (null != label)
                {
                    label.text = currentValue.ToString();
                }
            }

        child = Function.FindChild(progressBar, "LabelMaxValue");
            if(child)
            {
            UILabel label =     child.GetComponent<UILabel>();

                if (null != label)
                {
                    label.text = maxValue.ToString();
                }
            }

        child = Function.FindChild(progressBar, "LabelProgress");
            if(child)
            {
            UILabel label = child.GetComponent<UILabel>();

                if (null != label)
                {
                    label.text = System.Math.Round(percent, 1).ToString() + "%";
                }
            }
    }

    /// <summary>
    /// percent goes to the slider as is, so in this overload it is a 0–1 fraction; 0.25 fills a
    /// quarter.
    /// </summary>
    public static void ProgressBarNoneText(GameObject progressBar, int currentValue, int maxValue, float percent)
    {
        if (currentValue < 1)
        {
            progressBar.GetComponent<UISlider>().sliderValue = 0;
        }
        else
        {
            progressBar.GetComponent<UISlider>().sliderValue = percent; 
        }
    }

    /// <summary>
    /// Same ratio as the three-argument ProgressBar, but only the slider is set and no labels are
    /// touched.
    /// </summary>
    public static void ProgressBarNoneText(GameObject progressBar, int currentValue, int maxValue)
    {
        if (currentValue < 1)
        {
            progressBar.GetComponent<UISlider>().sliderValue = 0;
        }
        else
        {
            float percent = (float)currentValue / (float)maxValue;
            progressBar.GetComponent<UISlider>().sliderValue = percent;
        }
    }

    /// <summary>
    /// Projects the source through camera3d into viewport space (0–1 on each axis), then unprojects
    /// through the UI camera. Setting z to 0 places the point on the UI camera's own plane. Only
    /// camera3d is null-checked; camera2d and source must be set.
    /// </summary>
    public static Vector3 WorldPointToScreenPoint(Camera camera3d, Camera camera2d, Transform source)
    {
        if (null == camera3d)
            return Vector3.zero;

        // An object at the centre of the 3D view gives viewport (0.5, 0.5), which maps to the
        // centre of the UI camera's view.
        Vector3 screenPos = camera3d.WorldToViewportPoint(source.position);
        screenPos.z = 0;
        screenPos = camera2d.ViewportToWorldPoint(screenPos);

        return screenPos;
    }

    public static Vector3 WorldPointToScreenPoint(GameObject sourceObj, GameObject targetObj)
    {
        // Each camera is found through NGUITools by layer: the source's layer gives the 3D camera
        // and the target's layer gives the UI camera.
        Camera camera3d = NGUITools.FindCameraForLayer(sourceObj.layer);

        if (null == camera3d)
            return Vector3.zero;

        Vector3 screenPos = camera3d.WorldToViewportPoint(sourceObj.transform.position);
        screenPos.z = 0;
        Camera camera2d = NGUITools.FindCameraForLayer(targetObj.layer);
        screenPos = camera2d.ViewportToWorldPoint(screenPos);
        
        return screenPos;
    }

    /// <summary>
    /// The reverse direction: the camera rendering mainLayer projects mainPos, and the camera for
    /// targetLayer unprojects it. The Vector2 cast drops the viewport depth, so it is 0 when
    /// widened back to Vector3. Only the mainLayer camera is null-checked.
    /// </summary>
    public static Vector3 WorldPointToScreenPoint(Vector3 mainPos, int mainLayer, int targetLayer)
    {
        Camera camera3d = NGUITools.FindCameraForLayer(targetLayer);
        Camera camera2d = NGUITools.FindCameraForLayer(mainLayer);

        if (null == camera2d)
            return Vector3.zero;

        Vector2 screenPos = (Vector2)camera2d.WorldToViewportPoint(mainPos);
        Vector3 screenPos3 = camera3d.ViewportToWorldPoint(screenPos);

        return screenPos3;
    }

    /// <summary>
    /// Moves target onto source's projected position but keeps target's own z, so the UI depth
    /// order is unchanged. If any of the four arguments is null, it only logs.
    /// </summary>
    public static void Link3DPointTo2DPoint(Camera camera3d, Camera camera2d, Transform source, Transform target)
    {
        if (source != null && target != null && camera2d != null && camera3d != null)
        {
            Vector3 screenPos = WorldPointToScreenPoint(camera3d, camera2d, source);
            screenPos.z = target.position.z;

            target.position = screenPos;
        }
        else
        {
            ClientManager.Instance.Log("object is null");
        }
    }

    /// <summary>
    /// Same as the Transform overload, but the cameras come from each object's layer.
    /// </summary>
    public static void Link3DPointTo2DPoint(GameObject object3d, GameObject object2d)
    {
        if (object2d != null && object3d != null)
        {
            Vector3 screenPos = WorldPointToScreenPoint(object3d, object2d);
            screenPos.z = object2d.transform.position.z;

            object2d.transform.position = screenPos;
        }
        else
        {
            ClientManager.Instance.Log("object is null");
        }
    }

    public static string GetRemainingTime(DateTime currentTime, DateTime endTime)
    {
        string remainingTime = string.Empty;

        if(currentTime > endTime)
        {
            remainingTime = "00 : 00 : 00";
        }
        else
        {
            // One tick is 100 ns, so a second is 10,000,000 ticks. Integer division truncates, so
            // 2.9 s left shows "00 : 00 : 02".
            int remainingSecond = (int)((endTime.Ticks - currentTime.Ticks) / 10000000);

            remainingTime = GetRemainingTime(remainingSecond);
        }

        return remainingTime;
    }

    /// <summary>
    /// Formats as "HH : MM : SS" with spaces around the colons, zero-padding single digits. Hours
    /// do not wrap at 24: 90061 s gives "25 : 01 : 01".
    /// </summary>
    public static string GetRemainingTime(int remainingSecond)
    {
        string remainingTime = string.Empty;

        int hour = remainingSecond / 3600;
        int minute = (remainingSecond % 3600) / 60;
        int second = remainingSecond % 60;

        if (hour > 9)
        {
            remainingTime += hour.ToString() + " : ";
        }
        else
        {
            remainingTime += "0" + hour.ToString() + " : ";
        }

        if (minute > 9)
        {
            remainingTime += minute.ToString() + " : ";
        }
        else
        {
            remainingTime += "0" + minute.ToString() + " : ";
        }

        if (second > 9)
        {
            remainingTime += second.ToString() + "";
        }
        else
        {
            remainingTime += "0" + second.ToString();
        }

        return remainingTime;
    }

    /// <summary>
    /// An object that is already active is left untouched. The toggle also runs OnEnable and
    /// OnDisable, and Awake runs only if every parent is active, since activeSelf checks just the
    /// object's own flag.
    /// </summary>
    public static void EnsureLoaded(this GameObject obj) // 게임 오브젝트가 활성화되지 않은 상태라면 Awake 이벤트 발생됨
    {
        if(!obj.activeSelf)
        {
            obj.SetActive(true);
            obj.SetActive(false);
        }
    }

    /// <summary>
    /// The children are collected first so the transform is not re-parented while it is being
    /// enumerated. Detaching makes the child count drop at once, though Destroy only takes effect
    /// at the end of the frame.
    /// </summary>
    public static void RemoveChilds(this GameObject gameObject)
    {
        List<GameObject> children = new List<GameObject>();
        foreach (Transform childTransform in gameObject.transform)
        {
            children.Add(childTransform.gameObject);
        }
        children.ForEach(child =>
        {
            child.transform.parent = null;
        });


        children.ForEach(child =>
        {
            GameObject.Destroy(child);
        });
    }

    /// <summary>
    /// FindObjectsOfType returns only active objects, and searches start only from roots. Inactive
    /// roots are therefore skipped, while inactive descendants of active roots are still searched.
    /// The first match in scan order wins.
    /// </summary>
    public static GameObject Find(string str)
    {
        GameObject tempObject = null;

        UnityEngine.Object[] objs = GameObject.FindObjectsOfType(typeof(GameObject));

        foreach (GameObject obj in objs)
        {
            if (obj.transform.parent == null)
            {
                tempObject = Function.Find(obj, str, 0);
 
                if(tempObject != null)
                    return tempObject;
            }
        }

        return null;
    }

    /// <summary>
    /// Searches the subtree of every object carrying the tag, not only roots. Unity throws if the
    /// tag is not defined.
    /// </summary>
    public static GameObject Find(string str, string tag)
    {
        GameObject tempObject = null;

        GameObject[] objs = GameObject.FindGameObjectsWithTag(tag);

        foreach (GameObject obj in objs)
        {
            tempObject = Function.Find(obj, str, 0);

            if (tempObject != null)
                return tempObject;
        }

        return null;
    }


    /// <summary>
    /// The item itself is tested first, so a matching item name returns the item.
    /// </summary>
    public static GameObject FindChild(this GameObject item, string str)
    {
        return Function.Find(item, str, 0);
    }

    public static void FindComponentsOfType<T>(this GameObject gameObject, List<T> childList) where T : UnityEngine.Component
    {
        FindComponentsOfType<T>(gameObject.transform, childList);
    }

    /// <summary>
    /// Depth-first, parent before children, excluding the starting transform. Results are appended
    /// to the caller's list without clearing it, and only the first T on each child is taken.
    /// </summary>
    public static void FindComponentsOfType<T>(this Transform transform, List<T> childList) where T : UnityEngine.Component
    {
        foreach (Transform childTransform in transform)
        {
            T component = childTransform.GetComponent<T>();
            if (component != null)
            {
                childList.Add(component);
            }
            FindComponentsOfType<T>(childTransform, childList);
        }
    }

    /// <summary>
    /// Pre-order search in which index 0 tests the item's own name and index then walks the
    /// children. Each failed child recurses with index + 1, so the depth grows with both nesting
    /// and sibling count. For example, with children A and B and "X" under B: A fails, index 1
    /// searches B, and X is found there.
    /// </summary>
    private static GameObject Find(GameObject item, string str, int index)
    {
        if (index == 0 && item.name == str)
            return item;

        if (index < item.transform.childCount) 
        {
            GameObject tempObject = Function.Find(item.transform.GetChild(index).gameObject, str, 0);

            if (tempObject == null)
            {
                 index = index + 1;

                return Function.Find(item, str, index);
            }
            else
            {
                return tempObject;
            }
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Integer division truncates: 2,500,000 shows "2M" and 999,999 shows "999,999", with the
    /// current culture's group separators. Negative millions fail the 0 &lt; check, so the full
    /// number is shown.
    /// </summary>
    public static string MonetaryUnit(int money)
    {
        int tempMoney = money / 1000000;

        if(0 < tempMoney)
        {
            return string.Format("{0:n0}", tempMoney) + "M"; 
        }

        return string.Format("{0:n0}", money);
    }

    /// <summary>
    /// Null gives null, and an empty string splits to one empty item that makes float.Parse throw.
    /// float.Parse accepts spaces around each item and uses the current culture, so "1.5, 2,3"
    /// gives [1.5, 2, 3] where '.' is the decimal separator.
    /// </summary>
    public static List<float> StringToFloatArray(string str)
    {
        if (str == null)
            return null;

        str = str.Trim();

        string[] temps = str.Split(',');

        List<float> floatVector = new List<float>();

        for (int i = 0; i < temps.Count(); i++)
        {
            floatVector.Add(float.Parse(temps[i]));
        }

        return floatVector;
    }
}
