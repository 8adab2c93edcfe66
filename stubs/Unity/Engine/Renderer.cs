// Stands in for UnityEngine.Renderer: a component drawing with a material.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material sharedMaterialValue;
        private Material instanceMaterial;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => sharedMaterialValue;
            set
            {
                sharedMaterialValue = value;
                instanceMaterial = null;
            }
        }

        /// <summary>The renderer's own copy of its shared material, made on first use (as the engine does).</summary>
        public Material material
        {
            get
            {
                if (instanceMaterial == null && sharedMaterialValue != null)
                {
                    instanceMaterial = new Material(sharedMaterialValue) {name = sharedMaterialValue.name + " (Instance)"};
                }
                return instanceMaterial ?? sharedMaterialValue;
            }
            set
            {
                sharedMaterialValue = value;
                instanceMaterial = value;
            }
        }
    }
}
