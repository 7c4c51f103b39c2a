/*
 * Drives a particle effect. On start it raises OnStartEvent, may schedule its own destruction and
 * applies sorting settings to the renderer. On destroy it raises OnCompleteEvent.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class ParticleController : MonoBehaviour
{
public delegate void EventHandler();

public event EventHandler        OnCompleteEvent;
public event EventHandler        OnStartEvent;

public  bool		alsoScaleGameobject;
public  float           destroyTime;
public  float           particleScale = 1.0f;
private float           prevScale = 1.0f;
public  int             sortingOrder;
public  string          sortingLayerName = string.Empty;

void Start()
{
	if(OnStartEvent != null){
		OnStartEvent();
	}
	
    prevScale = particleScale;

    // A destroyTime of zero keeps the object alive indefinitely.
    if(this.destroyTime != 0)
        Destroy(this.gameObject, this.destroyTime);

    // An empty layer name leaves the renderer's current layer unchanged.
    if(sortingLayerName != string.Empty)
        particleSystem.renderer.sortingLayerName = sortingLayerName;

    particleSystem.renderer.sortingOrder = sortingOrder;
}

void OnEnable()
{
    // Restarts playback each time the object is re-enabled.
    particleSystem.Play();
}

void OnDestroy(){
	if(OnCompleteEvent != null){
		OnCompleteEvent();
	}
}

void Update()
{

}

private void ScaleShurikenSystems(float scaleFactor)
{
}

private void ScaleLegacySystems(float scaleFactor)
{
}

// Scale all trail renderers attached to the prefab.
void ScaleTrailRenderers(float scaleFactor)
{
    TrailRenderer[] trailRenderers = GetComponentsInChildren<TrailRenderer>();
    // Widths are multiplied, so a factor of 2 on a 0.5 start width gives 1.
    foreach(TrailRenderer trailRenderer in trailRenderers){
        trailRenderer.startWidth *= scaleFactor;
        trailRenderer.endWidth *= scaleFactor;
    }
}
}
