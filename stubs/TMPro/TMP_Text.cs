// Stand-in for TextMesh Pro (TMPro): the text component's state, shared by its world-space
// (TextMeshPro) and UI (TextMeshProUGUI) forms. Nothing is drawn; the text is laid out on one
// line, each character fontSize high and half as wide, so its characters have places.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField]
        private string m_text = string.Empty;
        private float m_fontSize = 36;
        private readonly TMP_TextInfo m_textInfo = new TMP_TextInfo();
        private Bounds m_bounds;
        private bool m_layoutDirty = true;

        public float fontSizeMax = 72;
        public bool enableAutoSizing;
        public float lineSpacing;
        public Color32 outlineColor = new Color32(0, 0, 0, 255);
        public TextRenderFlags renderMode = TextRenderFlags.Render;
        public Material fontSharedMaterial;
        private Material m_fontMaterial;

        /// <summary>
        /// Set when the text or its size changes; cleared when the mesh is built again.
        /// </summary>
        public bool havePropertiesChanged;

        public string text
        {
            get { return m_text; }
            set
            {
                m_text = value ?? string.Empty;
                havePropertiesChanged = true;
                m_layoutDirty = true;
            }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set
            {
                m_fontSize = value;
                havePropertiesChanged = true;
                m_layoutDirty = true;
            }
        }

        /// <summary>
        /// The text's own copy of its shared font material, made when first asked for.
        /// </summary>
        public Material fontMaterial
        {
            get
            {
                if (m_fontMaterial == null && fontSharedMaterial != null) m_fontMaterial = new Material(fontSharedMaterial);
                return m_fontMaterial;
            }
            set { m_fontMaterial = value; }
        }

        public TMP_TextInfo textInfo
        {
            get
            {
                if (m_layoutDirty) Layout();
                return m_textInfo;
            }
        }

        public Bounds bounds
        {
            get
            {
                if (m_layoutDirty) Layout();
                return m_bounds;
            }
        }

        public void ForceMeshUpdate()
        {
            Layout();
            havePropertiesChanged = false;
        }

        /// <summary>
        /// Rich-text tags take no place. Each character is a quad whose corners are numbered
        /// bottom-left, top-left, top-right, bottom-right.
        /// </summary>
        private void Layout()
        {
            string shown = Regex.Replace(m_text, "<[^>]*>", string.Empty);
            int count = shown.Length;
            float width = m_fontSize * 0.5f;

            TMP_CharacterInfo[] characters = new TMP_CharacterInfo[count];
            Vector3[] vertices = new Vector3[count * 4];
            Color32 tint = color;
            Color32[] colors = new Color32[count * 4];
            for (int i = 0; i < count; i++)
            {
                float x = i * width;
                TMP_CharacterInfo c = new TMP_CharacterInfo();
                c.character = shown[i];
                c.isVisible = !char.IsWhiteSpace(shown[i]);
                c.vertexIndex = i * 4;
                c.baseLine = 0;
                c.bottomLeft = new Vector3(x, 0, 0);
                c.topLeft = new Vector3(x, m_fontSize, 0);
                c.topRight = new Vector3(x + width, m_fontSize, 0);
                c.bottomRight = new Vector3(x + width, 0, 0);
                characters[i] = c;

                vertices[i * 4 + 0] = c.bottomLeft;
                vertices[i * 4 + 1] = c.topLeft;
                vertices[i * 4 + 2] = c.topRight;
                vertices[i * 4 + 3] = c.bottomRight;
                for (int k = 0; k < 4; k++) colors[i * 4 + k] = tint;
            }

            m_textInfo.characterCount = count;
            m_textInfo.spaceCount = shown.Length - shown.Replace(" ", string.Empty).Length;
            m_textInfo.characterInfo = characters;
            m_textInfo.meshInfo.vertices = vertices;
            m_textInfo.meshInfo.uvs0 = new Vector2[count * 4];
            m_textInfo.meshInfo.uvs2 = new Vector2[count * 4];
            m_textInfo.meshInfo.colors32 = colors;
            if (m_textInfo.meshInfo.mesh == null) m_textInfo.meshInfo.mesh = new Mesh();

            m_bounds = new Bounds(new Vector3(count * width * 0.5f, m_fontSize * 0.5f, 0), new Vector3(count * width, count > 0 ? m_fontSize : 0, 0));
            m_layoutDirty = false;
        }
    }
}
