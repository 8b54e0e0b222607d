/*
 * A UGUI graphic that builds no geometry of its own and instead hands an externally supplied
 * shared mesh to its CanvasRenderer, both in Rebuild and every frame. It can also carry a texture
 * override that takes the place of the material's texture.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;

namespace DragonBones
{
    /// <summary>
    /// - The UGUI armature display container.
    /// </summary>
    /// <version>DragonBones 4.9</version>
    /// <language>en_US</language>
    [ExecuteInEditMode]
    [RequireComponent(typeof(CanvasRenderer), typeof(RectTransform))]
    [DisallowMultipleComponent]
    public class UnityUGUIDisplay : MaskableGraphic
    {
        /// <private/>
        [HideInInspector]
        public Mesh sharedMesh = null;

        /// <summary>
        /// A null value here means the material's own texture is used.
        /// </summary>
        private Texture _texture;

        /// <inheritDoc />
        public override Texture mainTexture
        {
            get
            {
                return this._texture == null ? this.material.mainTexture : this._texture;
            }
        }
        /// <summary>
        /// - The texture used by the container.
        /// </summary>
        /// <version>DragonBones 4.9</version>
        /// <language>en_US</language>
        public Texture texture
        {
            set
            {
                // An unchanged value returns early, so the material is not dirtied for nothing.
                if (this._texture == value)
                {
                    return;
                }

                this._texture = value;
                // Marking the material dirty makes the canvas fetch mainTexture again.
                this.SetMaterialDirty();
            }
            get
            {
                return this._texture;
            }
        }

        /// <inheritDoc />
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // The base graphic's own mesh stays empty; the visible geometry comes only from
            // sharedMesh.
            vh.Clear();
        }

        /// <inheritDoc />
        public override void Rebuild(CanvasUpdate update)
        {
            base.Rebuild(update);

            // A culled renderer skips the mesh upload.
            if (this.canvasRenderer.cull)
            {
                return;
            }

            if (update == CanvasUpdate.PreRender)
            {
                this.canvasRenderer.SetMesh(this.sharedMesh);
            }
        }

        void Update()
        {
            // The mesh is pushed every frame, and also in edit mode, so changes made to sharedMesh
            // elsewhere show up without a rebuild.
            this.canvasRenderer.SetMesh(this.sharedMesh);
        }
    }
}
