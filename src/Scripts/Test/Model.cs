/*
 * Create returns true for any skeleton data name, and nothing here ever sets the model object.
 */
using UnityEngine;

public class Model
{
    GameObject mModelObject;
    public Model()
    {

    }

    public bool Create(string skeletonDataName)
    {
        return true;
    }
}
