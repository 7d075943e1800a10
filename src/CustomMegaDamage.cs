/*
 * Replaces this renderer's shared materials with a custom set when mega damage turns on, and keeps
 * the previous set so it can be restored when mega damage turns off.
 */
using UnityEngine;
using System.Collections.Generic;

internal class CustomMegaDamage : MonoBehaviour {

    public List<Material> originalMaterials;
    public Material[] customMaterials;

    public void OnMegaDamageEnabled(Material m) {
        originalMaterials = new List<Material>(renderer.sharedMaterials);
        renderer.sharedMaterials = customMaterials;
    }

    public void OnMegaDamageDisabled(Material m) {
        renderer.sharedMaterials = originalMaterials.ToArray();
    }
}
