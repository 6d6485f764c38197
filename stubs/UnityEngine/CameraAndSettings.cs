// Stand-in for UnityEngine.Camera, QualitySettings, Screen and Cursor (Unity engine): projection on a 1920x1080 screen, settings held.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2, DeferredShading = 3 }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;
        public float depth { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; }
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
        /// <summary>
        /// Read-only here and always the screen's ratio, 1920/1080, about 1.78. Unity's
        /// Camera.aspect can be set and follows the camera's viewport rect.
        /// </summary>
        public float aspect { get { return Screen.width / (float)Screen.height; } }

        // The cameras in the world, kept as they are added and removed, as scripts read Camera.main every frame.
        static readonly List<Camera> cameras = new List<Camera>();
        protected internal override void OnAdd() { cameras.Add(this); }
        protected internal override void OnRemove() { cameras.Remove(this); }

        public static Camera main
        {
            get
            {
                cameras.RemoveAll(c => c.destroyed);
                return cameras.FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy && c.gameObject.CompareTag("MainCamera"));
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * local.z;
            return new Vector3(0.5f + 0.5f * local.x / (halfHeight * aspect), 0.5f + 0.5f * local.y / halfHeight, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
        }
    }

    public static class QualitySettings
    {
        static int level = 2;

        /// <summary>
        /// These six names are fixed, and level 2 ("Medium") is the starting level. Unity reads
        /// both the list and the starting level from the project's quality settings.
        /// </summary>
        public static string[] names { get; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int vSyncCount { get; set; } = 1;

        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { level = Math.Clamp(index, 0, names.Length - 1); }

        internal static void HostReset()
        {
            level = 2;
            vSyncCount = 1;
            RenderSettings.HostReset();
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }
    }

    public static class Screen
    {
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
        public static bool fullScreen { get; set; } = true;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }
}
