/*
 * Defines RoomData, the roomId and message pair from which the joinRoom and NewLogin payloads are
 * built. It also has a Test component that serializes ten sample records with Json.NET and reads
 * them back through JsonUtility.
 */
using System.Collections.Generic;
using UnityEngine;

using Newtonsoft.Json;

[System.Serializable]
public class RoomData
{
    public string roomId;
    public string message;
}

public class Test : MonoBehaviour
{
    public List<testModel> testLists;
    public int no = 0;

    void Start()
    {
        testLists = new List<testModel>();
        // For i from 0 to 9 this gives ids "0" to "9" and text such as "Name 0" and "Age 0".
        for(int i=0; i < 10;i++)
        {
            testModel testModel = new testModel();
            testModel.id = i.ToString();
            testModel.name = "Name "+i.ToString();
            testModel.age = "Age " + i.ToString();
            testModel.hobby = "Hobby " + i.ToString();
            testLists.Add(testModel);
        }

        string jsonData = JsonConvert.SerializeObject(testLists);
        object obj = JsonConvert.DeserializeObject(jsonData);
        // JsonUtility cannot read a top-level array, so the list JSON is wrapped as the testModels
        // field of testModelList.
        string wrappedJson = "{\"testModels\":" + jsonData + "}";
        testModelList tmlist = JsonUtility.FromJson <testModelList>(wrappedJson);

        MonoBehaviour.print(jsonData);
        MonoBehaviour.print(obj);
        // Prints the first record's age, "Age 0", which shows the round trip kept the order.
        MonoBehaviour.print(tmlist.testModels[0].age);
    }

    void Update()
    {
        
    }
}

[System.Serializable]
public class testModel
{
    public string id;
    public string name;
    public string age;
    public string hobby;
}

[System.Serializable]
public class testModelList
{
    public testModel[] testModels;
}
