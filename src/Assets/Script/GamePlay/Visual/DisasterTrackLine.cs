/*
 * Builds a ribbon mesh along a stored list of points on a sphere and ends it in an arrowhead. The
 * part of the track from the invalid index on is drawn in a second material. Callers fill the
 * point list through the path methods and set the begin and invalid indices through properties.
 * They then call ApplyPath with the sphere centre and an end index to rebuild the mesh. Initialize
 * must run once first, because it adds the renderer and filter and creates the mesh that Reset and
 * ApplyPath use. The two path length properties are only stored and cleared here.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Assets.Script.GamePlay.Visual
{
    public class DisasterTrackLine : MonoBehaviour
    {

        private MeshRenderer _renderer;
        private MeshFilter _filter;
        private Mesh _mesh;
        private Material _mat0, _mat1;
        /// <summary>
        /// Full width of the ribbon in world units, set by Initialize.
        /// </summary>
        private float _thickNess = 10.0f;
        /// <summary>
        /// Arrowhead width as a multiple of the ribbon width.
        /// </summary>
        private float _arrowt = 1.5f;
        private List<Vector3> _path = new List<Vector3>(1000); //save all the vertex
        /// <summary>
        /// -1 means unset. An invalid index below zero makes ApplyPath draw the whole track in the
        /// valid material.
        /// </summary>
        private int _trackBeginIndex = -1;
        private int _index = -1;
        private int _invalidIndex = -1;
        private float _maxPathLen;
        private float _pathLen;

        /// <summary>
        /// Returns the live list, not a copy, so a caller's edits change what ApplyPath draws.
        /// </summary>
        public List<Vector3> GetTrackPath()
        {
            return _path;
        }

        public void InsertTrackPath(Vector3 point)
        {
            _path.Add(point);
        }
        public void RemoveTrackPathRange(int index, int count)
        {
            _path.RemoveRange(index, count);
        }
        public void ClearTrackPath()
        {
            _path.Clear();
        }
        public int TrackBeginIndex
        {
            get
            {
                return _trackBeginIndex;
            }
            set
            {
                _trackBeginIndex = value;
            }
        }
        public int TrackIndex
        {
            get
            {
                return _index;
            }
            set { _index = value; }
        }
        public int TrackInvalidIndex
        {
            get
            {
                return _invalidIndex;
            }
            set { _invalidIndex = value; }
        }
        public float TrackMaxPathLen
        {
            get
            {
                return _maxPathLen;
            }
            set
            {
                _maxPathLen = value;
            }
        }
        public float TrackPathLen
        {
            get
            {
                return _pathLen;
            }
            set
            {
                _pathLen = value;
            }
        }
        public void Initialize(Material matValid, Material matInvalid, float thickNess)
        {
            // Adds new components on each call, so it is meant to run once per object.
            _renderer = gameObject.AddComponent<MeshRenderer>();
            _filter = gameObject.AddComponent<MeshFilter>();
            _mesh = new Mesh();
            _filter.mesh = _mesh;
            _mat0 = matValid;
            _mat1 = matInvalid;
            _thickNess = thickNess;
            _arrowt = 1.5f;
            _path = new List<Vector3>(1000);
            Reset();
        }

        public void Reset()
        {
            _mesh.Clear();
            _path.Clear();
            _trackBeginIndex = -1;
            _index = -1;
            _invalidIndex = -1;
            _maxPathLen = 0.0f;
            _pathLen = 0.0f;
            // An empty material array makes the renderer draw nothing until the next ApplyPath.
            _renderer.materials = new Material[0];
        }

        public void ApplyPath(Vector3 center, int beginIndex, int endIndex, int invalidIndex)
        {
            // Both arguments are replaced by the stored properties, so only center and endIndex
            // come from the caller.
            beginIndex = TrackBeginIndex;//begin index
            invalidIndex = TrackInvalidIndex;
            _mesh.Clear();
            if (_path == null || beginIndex >= endIndex)
            {
                return;
            }
            // endIndex must be a valid list index, yet path[endIndex] is never read; the last
            // point drawn is path[endIndex - 2].
            if (beginIndex >= _path.Count || endIndex >= _path.Count)
            {
                return;
            }

            // For example, begin 0 and end 5 give i = 4: quads over the point pairs (0,1), (1,2)
            // and (2,3), with the arrow at point 3. Any span shorter than three points returns an
            // empty mesh.
            int i = endIndex - beginIndex - 1;
            if (i < 2)
            {
                return;
            }

            float halfNess = _thickNess * 0.5f;

            Vector3 tmpV3 = Vector3.one;
            Vector3 old_cur = Vector3.one;
            Vector3 v0 = Vector3.zero;
            Vector3 v1 = Vector3.zero;
            Vector3 v2 = Vector3.zero;
            Vector3 v3 = Vector3.zero;
            Vector3 v_normal = Vector3.one;
            Vector3 old_v_normal = Vector3.zero;      //init to Zero
            Vector3 v0_normal = Vector3.one;
            Vector3 v1_normal = Vector3.one;
            int meshCount = endIndex - beginIndex;


            int arrowIndex = endIndex - beginIndex - 1;
            int meshLen = meshCount * 4;
            // With begin 0 and end 5 there are 23 vertices and 57 triangle indices, of which 33
            // are written. Unwritten slots stay 0 and form zero-area triangles on vertex 0.
            Vector3[] verts = new Vector3[meshLen + 3];
            Vector3[] norms = new Vector3[meshLen + 3];
            Vector2[] uvs = new Vector2[meshLen + 3];
            int[] tribels = new int[meshCount * 6 + arrowIndex * 6 + 3];
            // Each quad's u runs from k*tex to (k+1)*tex. With i = 4, tex is -0.75.
            float tex = 1.0f / (i) - 1;
            int tmpI = 0;
            for (int k = 0; k < i - 1; k++)
            {
                old_cur = _path[k + beginIndex];
                tmpV3 = _path[k + beginIndex + 1];
                v0_normal = (old_cur - center).normalized;
                v1_normal = (tmpV3 - center).normalized;
                // This cross product is perpendicular to the plane through the centre and both
                // points, so it lies sideways across the track. Offsetting each point by plus or
                // minus halfNess along it gives the two strip edges.
                v_normal =
                    Vector3.Cross(tmpV3 - center, old_cur - center);
                v_normal = v_normal.normalized;
                v0 =
                    old_cur - v_normal * halfNess;
                v1 =
                    old_cur + v_normal * halfNess;
                v2 =
                    tmpV3 + v_normal * halfNess;
                v3 =
                    tmpV3 - v_normal * halfNess;
                verts[k * 4] =
                    v0;
                verts[k * 4 + 1] =
                    v1;
                verts[k * 4 + 2] =
                    v2;
                verts[k * 4 + 3] =
                    v3;
                // Normals point out from the centre, so the strip is lit as if it lay on the
                // sphere.
                norms[k * 4] = v0_normal;
                norms[k * 4 + 1] = v0_normal;
                norms[k * 4 + 2] = v1_normal;
                norms[k * 4 + 3] = v1_normal;
                uvs[k * 4] = new Vector2(k * tex, 0f);
                uvs[k * 4 + 1] = new Vector2(k * tex, 1f);
                uvs[k * 4 + 2] = new Vector2((k + 1) * tex, 1f);
                uvs[k * 4 + 3] = new Vector2((k + 1) * tex, 0f);
                tribels[tmpI] = k * 4;
                tribels[tmpI + 1] = k * 4 + 1;
                tribels[tmpI + 2] = k * 4 + 2;
                tribels[tmpI + 3] = k * 4;
                tribels[tmpI + 4] = k * 4 + 2;
                tribels[tmpI + 5] = k * 4 + 3;
                tmpI += 6;

                // Bridges the gap at the shared point, joining the previous quad's end corners
                // 4(k-1)+2 and +3 with this quad's start corners 4k and 4k+1. The sign of dot
                // shows which way the track turns about the radial normal and picks the matching
                // winding.
                if (k > 0)
                {
                    Vector3 old_dot_cur = Vector3.Cross(v_normal, old_v_normal);
                    float dot = Vector3.Dot(old_dot_cur.normalized, v0_normal);
                    if (dot < 0)
                    {
                        tribels[tmpI] = 4 * (k - 1) + 4;
                        tribels[tmpI + 1] = 4 * (k - 1) + 2;
                        tribels[tmpI + 2] = 4 * (k - 1) + 5;
                        tribels[tmpI + 3] = 4 * (k - 1) + 4;
                        tribels[tmpI + 4] = 4 * (k - 1) + 5;
                        tribels[tmpI + 5] = 4 * (k - 1) + 3;
                    }
                    else
                    {
                        tribels[tmpI] = 4 * (k - 1) + 3;
                        tribels[tmpI + 1] = 4 * (k - 1) + 5;
                        tribels[tmpI + 2] = 4 * (k - 1) + 2;
                        tribels[tmpI + 3] = 4 * (k - 1) + 3;
                        tribels[tmpI + 4] = 4 * (k - 1) + 2;
                        tribels[tmpI + 5] = 4 * (k - 1) + 4;
                    }
                    tmpI += 6;
                }
                old_v_normal = v_normal;
                if (k == i - 2)
                {
                    //Arrow
                    v0 = tmpV3 - v_normal * halfNess * _arrowt;
                    v1 = tmpV3 + v_normal * halfNess * _arrowt;
                    float thick = _thickNess * _arrowt;
                    Vector3 v0v1 = tmpV3 - center;
                    // Rotating the radius by 2*alpha, where sin(alpha) = thick/2/|r|, moves the
                    // tip by a chord of 2|r|sin(alpha) = thick. The arrow is therefore as long as
                    // it is wide. This needs thick to be at most 2|r|, or Asin gives NaN.
                    float alpha = Mathf.Asin(thick * 0.5f / v0v1.magnitude);
                    // The rotation axis is the track's side axis, so the tip stays on the great
                    // circle of the last segment.
                    Vector3 v01_rot = Quaternion.AngleAxis(2.0f * alpha * Mathf.Rad2Deg, -v_normal) * v0v1;
                    v2 = v01_rot + center;
                    verts[(k + 1) * 4] =
                        v0;
                    verts[(k + 1) * 4 + 1] =
                        v1;
                    verts[(k + 1) * 4 + 2] =
                        v2;
                    norms[(k + 1) * 4] = v1_normal;
                    norms[(k + 1) * 4 + 1] = v1_normal;
                    norms[(k + 1) * 4 + 2] = v01_rot.normalized;
                    uvs[(k + 1) * 4] = new Vector2(0f, 0f);
                    uvs[(k + 1) * 4 + 1] = new Vector2(0f, 1f);
                    uvs[(k + 1) * 4 + 2] = new Vector2(1f, 0.5f);
                    tribels[tmpI] = (k + 1) * 4;
                    tribels[tmpI + 1] = (k + 1) * 4 + 1;
                    tribels[tmpI + 2] = (k + 1) * 4 + 2;
                }
            }
            // An invalid index that is unset or at or past the end draws everything in the valid
            // material.
            if (invalidIndex >= endIndex || invalidIndex < 0)
            {
                _mesh.vertices = verts;
                _mesh.normals = norms;
                _mesh.triangles = tribels;
                _mesh.uv = uvs;
                _renderer.materials = new Material[1] { _mat0 };
            }
            else if (invalidIndex == beginIndex)
            {
                _mesh.vertices = verts;
                _mesh.normals = norms;
                _mesh.triangles = tribels;
                _mesh.uv = uvs;
                _renderer.materials = new Material[1] { _mat1 };
            }
            else
            {
                // t valid quads plus their t-1 joints form the first submesh. For example, t = 2
                // gives 12 + 6 = 18 indices: quads 0 and 1 and the joint between them. The rest,
                // including the arrow, uses _mat1. An invalid index below begin makes t negative,
                // Max turns it to 0, and the whole mesh falls in the second submesh.
                int t = invalidIndex - beginIndex;
                int trialesLen = Mathf.Max(0, t) * 6 + Mathf.Max(0, t - 1) * 6;
                _mesh.vertices = verts;
                _mesh.normals = norms;
                _mesh.uv = uvs;
                int[] tri0 = new int[trialesLen];
                int[] tri1 = new int[tribels.Length - trialesLen];
                System.Array.ConstrainedCopy(tribels, 0, tri0, 0, trialesLen);
                System.Array.ConstrainedCopy(tribels, trialesLen, tri1, 0, tribels.Length - trialesLen);
                _mesh.subMeshCount = 2;
                _mesh.SetTriangles(tri0, 0);
                _mesh.SetTriangles(tri1, 1);
                _renderer.materials = new Material[2] { _mat0, _mat1 };
            }
        }
    }
}
