/*
 * Shows a damage or heal number that drifts upward and fades: SetValue colours and nudges it,
 * writes signed text, raises it 0.2 units over 0.5 seconds, and after a 0.5-second pause fades it
 * over another 0.5 seconds before destroying it.
 */
using UnityEngine;

public class CombatFloatingText : MonoBehaviour
{
    public void SetValue( int val,bool heal)
    {
        if (heal)
        {
            gameObject.GetComponent<TextMesh>().color = Color.green;
            gameObject.transform.position -= new Vector3(0.05f, 0, 0);
        }
        else
        {
            gameObject.GetComponent<TextMesh>().color = Color.red;
            gameObject.transform.position += new Vector3(0.05f, 0, 0);

        }
        string s = heal ? "+" : "-";
        gameObject.GetComponent<TextMesh>().text = s + val;

        LeanTween.delayedCall(0.5f,()=>{
            LeanTween.alpha(gameObject, 0f, 0.5f).setOnComplete(()=>
            {
                DestroyImmediate(gameObject);
            });
        });
        
        LeanTween.moveLocalY(gameObject, gameObject.transform.localPosition.y + 0.2f, 0.5f);
    }
}
