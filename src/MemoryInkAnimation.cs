/*
 * Scrolls the normal-map offset of the renderer's shared material each frame, at speedX and speedY
 * per second from startX and startY, so every object using that material moves together.
 */
using UnityEngine;

public class MemoryInkAnimation : MonoBehaviour {
    public float speedX = 1.0f;
    public float speedY;
    
    public float startX;
    public float startY;
    
    private Material inkMaterial;
    
    private void Start() {
        this.inkMaterial = this.renderer.sharedMaterial;
    }
    
    private void Update() {
        this.startX += Time.deltaTime * this.speedX;
        this.startY += Time.deltaTime * this.speedY;
        this.inkMaterial.SetTextureOffset("_BumpMap", new Vector2(this.startX, this.startY));
    }
}
