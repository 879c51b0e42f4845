/*
 * Sets, at Start, the frame shown by the Sprite component on the direct child named "Sprite". The
 * frame number is the integer value of frameId. A value of none, or a missing child, leaves the
 * frame unchanged.
 */
using UnityEngine;

public class Decorative : MonoBehaviour
{
	public FrameId frameId = FrameId.none;

	/// <summary>
	/// Values after none count up from 0 in declaration order, so each name's integer is its frame
	/// number. For example, M01_Arbol2 is 1 and M01_enredadera1 is 2.
	/// </summary>
	public enum FrameId
	{
		none = -1,
		M01_Arbol = 0,
		M01_Arbol2,
		M01_enredadera1,
		M01_enredadera2,
		M01_enredadera3,
		M01_enredaderaHojas1,
		M01_enredaderaHojas2,
		M01_enredaderaHojas3,
		M01_flor1,
		M01_flor2,
		M01_flor3,
		M01_flor4,
		M01_flor5,
		M01_flor6,
		M01_hierba1,
		M01_hierba2,
		M01_hojas1,
		M01_hojas2,
		M02_arena1,
		M02_arena2,
		M02_arena3,
		M02_arena4,
		M02_hierbajo1,
		M02_hierbajo2,
		M02_hierbajoLargo1,
		M02_hierbajoLargo2,
		M02_hierbajoMonticulo1,
		M02_hierbajoMonticulo2,
		M02_hierbajoMonticulo3,
		M02_palmera,
		M02_palmera2,
		M03_grieta1,
		M03_grieta2,
		M03_grietaGrande,
		M03_grietaParedDerecha,
		M03_grietaParedIzquierda,
		M03_grietaParedPequenaDerecha,
		M03_grietaParedPequenaIzquierda,
		M03_muniecoNieve1,
		M03_muniecoNieve2,
		M03_muniecoNieve3,
		M03_muniecoNieve4,
		M03_nieve1,
		M03_nieve2,
		M03_nieveParedDerecha,
		M03_nieveParedIzquierda,
		M03_nievePequena1,
		M03_nievePequena2,
		M03_pino1A,
		M03_pino1B,
		M03_pinoNevado1A,
		M03_pinoNevado1B,
		M03_pinoNevado2A,
		M03_pinoNevado2B,
		M03_superPino
	}

	// Use this for initialization
	void Start ()
	{
		int spriteFrame = (int)frameId;
		// Negative values such as none skip the lookup.
		if (spriteFrame >= 0)
		{
			// A name with no slash is looked up among direct children only.
			Transform spriteObj = transform.Find("Sprite");
			if (spriteObj)
			{
				spriteObj.GetComponent<Sprite>().frame = spriteFrame;
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
