/*
 * Loads a model file through TriLib and turns it into an inactive furniture object that is passed
 * to FurnitureSoGenerator with the stored file name and tags. OnLoad hides the root. When
 * materials are ready, CreatePrefab builds a new parent object with the mesh and materials of the
 * root's first child, plus one invisible mesh-collider object per part. Materials whose names
 * contain TRANSPARENT_ or EMISSION are swapped for copies of the serialized template materials.
 * Load errors are logged and still set the workshop's fetchedContent flag.
 */
using System;
using System.Linq;
using TriLibCore;
using UnityEngine;

namespace Steam.Workshop
{
    public class ModelLoader : MonoBehaviour
    {
        public static ModelLoader instance;
        
        [SerializeField] private Material transparentMaterial;
        [SerializeField] private Material emissionMaterial;
        
        private string _fileName;
        /// <summary>
        /// Starts empty so the tag check in CreatePrefab works with no tags.
        /// </summary>
        private string[] _tags = Array.Empty<string>();
        
        private static readonly int EmissionColor = Shader.PropertyToID("_EmissionColor");

        private void Awake()
        {
            instance = this;
        }
        
        public void LoadModel(string modelPath, string fileName, string[] tags)
        {
            var assetLoaderOptions = AssetLoader.CreateDefaultLoaderOptions(false);
            AssetLoader.LoadModelFromFile(modelPath, OnLoad, OnMaterialsLoad, OnProgress, OnError, null, assetLoaderOptions);
            _tags = tags;
            _fileName = fileName;
        }
        private void OnProgress(AssetLoaderContext assetLoaderContext, float progress) { }

        private void OnError(IContextualizedError contextualizedError)
        {
            Debug.Log(contextualizedError);
            // The flag is set even though no model was produced.
            SteamWorkshop.singleton.fetchedContent = true;
        }

        private void OnLoad(AssetLoaderContext assetLoaderContext)
        {
            // The root stays hidden until OnMaterialsLoad has materials to show.
            assetLoaderContext.RootGameObject.SetActive(false);
        }

        private void OnMaterialsLoad(AssetLoaderContext assetLoaderContext)
        {
            var loadedModel = assetLoaderContext.RootGameObject;
            loadedModel.SetActive(true);
            
            CreatePrefab(loadedModel);
        }

        private void CreatePrefab(GameObject obj)
        {
            // The root's first child supplies the visual mesh and materials, and its own children
            // are the parts that get colliders.
            Transform model = obj.transform.GetChild(0);
            GameObject originalParent = new GameObject();

            for (var i = 0; i < model.transform.childCount; i++)
            {
                Transform child = model.transform.GetChild(i);
                // The cube primitive is only used for its MeshFilter and MeshRenderer. Its mesh is
                // replaced by the part's, the box collider is swapped for a MeshCollider, and the
                // renderer is hidden, so it acts only as a surface on the AditionalSurface layer.
                GameObject collider = GameObject.CreatePrimitive(PrimitiveType.Cube);
                collider.GetComponent<MeshFilter>().sharedMesh = child.GetComponent<MeshFilter>().sharedMesh;
                Destroy(collider.GetComponent<BoxCollider>());
                collider.AddComponent<MeshCollider>();
                collider.GetComponent<MeshRenderer>().enabled = false;
                collider.transform.localPosition = child.localPosition;
                collider.transform.localScale = child.localScale;
                collider.transform.localRotation = child.localRotation;
                collider.layer = LayerMask.NameToLayer("AditionalSurface");
                // The parent is still at the origin with unit scale here, so the local values keep
                // their meaning after parenting. The later ×100 scale applies to these children
                // too.
                collider.transform.parent = originalParent.transform;
            }

            var loadedRenderer = originalParent.AddComponent<MeshRenderer>();
            originalParent.AddComponent<MeshFilter>().sharedMesh = model.GetComponent<MeshFilter>().sharedMesh;
            loadedRenderer.sharedMaterials = model.GetComponent<Renderer>().sharedMaterials;

            // sharedMaterials returns an array copy, so the swaps are made in this array and
            // assigned back afterwards.
            var materials = loadedRenderer.sharedMaterials;

            for (int i = 0; i < loadedRenderer.sharedMaterials.Length; i++)
            {
                // Example: a material named "Glass TRANSPARENT_40" parses to 40, giving alpha 0.4.
                if (!TryParseSubstring(loadedRenderer.sharedMaterials[i].name, "TRANSPARENT_", out var resultPercent)) continue;
                
                var newMaterial = new Material(transparentMaterial);
                var color = newMaterial.color;
                color.a = resultPercent / 100f;
                newMaterial.color = color;

                materials[i] = newMaterial;
            }

            loadedRenderer.sharedMaterials = materials;

            for (int i = 0; i < loadedRenderer.sharedMaterials.Length; i++)
            {
                if (loadedRenderer.sharedMaterials[i].name.Contains("EMISSION"))
                {
                    var newMaterial = new Material(emissionMaterial);

                    var baseColor = loadedRenderer.sharedMaterials[i].color;
                    
                    newMaterial.color = baseColor;
                    // Emission is the base colour times 3 on all channels, so (0.2, 0.5, 1, 1)
                    // becomes (0.6, 1.5, 3, 3).
                    newMaterial.SetColor(EmissionColor, baseColor * 3);
                    
                    materials[i] = newMaterial;
                }
                else
                {
                    // Materials that are not replaced have the _EMISSION keyword turned off on the
                    // shared material itself.
                    loadedRenderer.sharedMaterials[i].DisableKeyword("_EMISSION");
                }
            }

            loadedRenderer.materials = materials;

            // The mask evaluates to 7, so the renderer is on the first three rendering layers
            // only.
            loadedRenderer.renderingLayerMask = uint.MaxValue & 7u;
            
            MeshCollider parentMesh = originalParent.AddComponent<MeshCollider>();
            parentMesh.cookingOptions = MeshColliderCookingOptions.None;
            
            // Items tagged "Carpet/Mouse pad" go on the Carpets layer. Everything else goes on
            // Furniture.
            originalParent.layer = LayerMask.NameToLayer(_tags.Contains("Carpet/Mouse pad") ? "Carpets" : "Furniture");

            originalParent.transform.localScale = Vector3.one * 100;
            
            obj.SetActive(false);
            originalParent.SetActive(false);
            
            FurnitureSoGenerator.instance.GenerateSo(originalParent, _fileName, _tags);
            
            // The collider is turned off only after GenerateSo has received the object.
            parentMesh.enabled = false;
        }

        /// <summary>
        /// Finds the first ordinal match and reads at most three digits right after it.
        /// "TRANSPARENT_075x" gives 75 and "TRANSPARENT_1234" gives 123. With no digits the string
        /// is empty, so parsing fails and the method returns false.
        /// </summary>
        private bool TryParseSubstring(string inputString, string substring, out int parsedValue)
        {
            parsedValue = -1;

            int startIndex = inputString.IndexOf(substring, StringComparison.Ordinal);

            if (startIndex < 0)
            {
                return false;
            }

            startIndex += substring.Length;

            string substringPart = new string(inputString.Substring(startIndex).TakeWhile(char.IsDigit).Take(3).ToArray());
            return int.TryParse(substringPart, out parsedValue);
        }
    }
}
