/*
 * In Awake, sets this object's local position and scale from one of three configured TransformData
 * sets, chosen by device. In the editor, the static testingMode values 1, 2 and 3 force the iPad,
 * iPhone4 and iPhone5 sets. Otherwise IsIPAD and IsIphone5 pick the set, and anything else falls
 * back to iPhone4Transform.
 */
using UnityEngine;

public class ObjectTransformFix : MonoBehaviour 
{
    /// <summary>
    /// Shared by every instance and read only in the editor; 0 or any value outside 1 to 3 falls
    /// through to the device checks.
    /// </summary>
    public static int testingMode = 0;

    [System.Serializable]
    public class TransformData
    {
        public Vector3 position;
        /// <summary>
        /// Scale defaults to one so an unset entry leaves the size unchanged; position defaults to
        /// zero.
        /// </summary>
        public Vector3 scale = Vector3.one;
    }

    public TransformData iPadTransform;
    public TransformData iPhone4Transform;
    public TransformData iPhone5Transform;
    
    //================================================================================
    // Unity
    //================================================================================

    void Awake()
    {
        if ( Application.isEditor && testingMode == 1 )
        {
            ApplyTransform( iPadTransform );
        }
        else if ( Application.isEditor && testingMode == 2 )
        {
            ApplyTransform( iPhone4Transform );
        }
        else if ( Application.isEditor && testingMode == 3 )
        {
            ApplyTransform( iPhone5Transform );
        }
        else if ( SharedFunctions.IsIPAD() )
        {
            ApplyTransform( iPadTransform );
        }
        else if ( SharedFunctions.IsIphone5() ) 
        {
            ApplyTransform( iPhone5Transform );
        }
        else
        {
            ApplyTransform( iPhone4Transform );
        }
    }

    //================================================================================
    // Core
    //================================================================================

    public void ApplyTransform( TransformData iTransform )
    {
        transform.localPosition = iTransform.position;
        transform.localScale = iTransform.scale;
    }
}
