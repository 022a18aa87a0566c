/*
 * Draws the convoy's followers as tinted quads in one custom mesh. The quads sit in lanes that
 * stack up to four high inside the RectTransform. Init subscribes UpdateView to the convoy's
 * follower status event and cuts the sprite sheet into UV cells. UpdateView sorts a copy of the
 * followers, then BuildMesh picks a lane capacity and quad size. CalculateQuad then appends
 * vertices, triangles, UVs, colors and normals to shared lists, which become the mesh handed to
 * meshImage. Init must run before the first build, because every quad reads the UV table it fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Views;
using NowhereProphet.Travel.Views;

namespace NowhereProphet.Convoy.Views {
    public class FollowerQuickView : UnityEngine.EventSystems.UIBehaviour {

        public CustomMeshImage meshImage;
        public RectTransform rect;

        /// <summary>
        /// Width-to-height ratio of one quad. The chosen width factor multiplies both parts, so (1,
        /// 2) makes each quad twice as tall as it is wide.
        /// </summary>
        public Vector2 quadRatio = new Vector2(1f, 2f);
        public Vector2 padding;
        /// <summary>
        /// Bounds for the width factor in BuildMesh. minFactor also sets the smallest quad used for
        /// lane capacity, and it is the unit that padding is scaled against.
        /// </summary>
        public float minFactor = 1f;
        public float maxFactor = 48f;
        /// <summary>
        /// BuildMesh only rebuilds while this is true; resizing the rect sets it.
        /// </summary>
        private bool isMeshDirty = true;

        /// <summary>
        /// Grid layout of the follower sprite sheet, which Init cuts into columns times rows UV
        /// cells.
        /// </summary>
        public int imgFollowerColumns = 8;
        public int imgFollowerRows = 2;
        /// <summary>
        /// One UV cell per sprite index, filled row by row in Init and indexed by
        /// Follower.spriteIndex.
        /// </summary>
        Rect[] followerUV;
        public Color followerDefaultColor;
        public Color followerNotInDeckColor;
        public Color followerWoundedColor;
        public Color followerBlessedColor;

        public Sprite smallSprite;
        /// <summary>
        /// When the computed quad width is at or below this, meshImage switches to smallSprite.
        /// </summary>
        float smallSpriteFactor = 24f;
        bool useSmallSprite = false;


        //------------
        private List<Color> colors = new List<Color>();
        private List<Vector3> normals = new List<Vector3>();
        private List<Vector3> verts = new List<Vector3>();
        private List<Vector2> uv = new List<Vector2>();
        private List<int> triangles = new List<int>();

        public void Init() {
            // Keeps the mesh in step with follower changes; DeInit removes this handler again.
            ConvoyHolder.Instance.onFollowerStatusChanged += UpdateView;

            meshImage.useMeshUV = true;

            // Cells are numbered row by row. With 8 columns and 2 rows, each cell is 0.125 by 0.5
            // in UV space, and index 9 (row 1, column 1) starts at (0.125, 0.5).
            followerUV = new Rect[imgFollowerColumns * imgFollowerRows];
            var uvSize = new Vector2(1f / (float)imgFollowerColumns, 1f / (float)imgFollowerRows);
            int index = 0;
            for (int r = 0; r < imgFollowerRows; r++) {
                for (int c = 0; c < imgFollowerColumns; c++) {
                    var uvPos = new Vector2(c * uvSize.x, r * uvSize.y);
                    followerUV[index] = new Rect(uvPos, uvSize);
                    index++;
                }
            }
        }

        public void DeInit() {
            // The holder may already be gone on shutdown, and then unsubscribing is skipped.
            if (ConvoyHolder.Instance != null ) ConvoyHolder.Instance.onFollowerStatusChanged -= UpdateView;
        }

        protected override void OnRectTransformDimensionsChange() {
            // Marks the mesh stale first, so the BuildMesh call inside UpdateView really rebuilds
            // at the new size.
            isMeshDirty = true;
            UpdateView();
        }

        #region Rendering

        /// <summary>
        /// Forces a refresh of the mesh's contents representing the cards.
        /// </summary>
        public void UpdateView() {
            // Prevent errors that can still exist when the game gets exited
            if (ConvoyHolder.Instance == null) return;

            // The sort below works on the list returned by ShallowCopy, not on the one
            // GetFollowers returns.
            var followers = ConvoyHolder.Instance.GetFollowers().ShallowCopy();

            // Followers in the deck come first, because the deck comparison is reversed and true
            // compares above false. Ties go to the earlier joinDay, then to the lower randomSort.
            followers.Sort((a, b) => a.isInDeck == b.isInDeck ? a.joinDay == b.joinDay ? a.randomSort.CompareTo(b.randomSort) : a.joinDay.CompareTo(b.joinDay) : b.isInDeck.CompareTo(a.isInDeck));
            BuildMesh(followers);

            // Set after BuildMesh, because that is where useSmallSprite is decided for the current
            // width.
            meshImage.overrideSprite = useSmallSprite ? smallSprite : null;
        }

        void BuildMesh(List<Follower> followers) {
            // Returns without building while isMeshDirty is false.
            if (!isMeshDirty) return;

            // Create quad for each follower
            int count = followers.Count;

            // Lists that make up the mesh
            colors = new List<Color>();
            // New lists on each build, so no vertices from an earlier layout carry over.
            normals = new List<Vector3>();
            verts = new List<Vector3>();
            triangles = new List<int>();
            uv = new List<Vector2>();

            //Now calc how many fit in a lane and how much space they should take.
            int itemsPerLane = GetLaneCapacity(count);
            // Width per quad when a lane is full. Example: a rect 200 wide with 10 followers and a
            // capacity of 8 gives 25.
            var newWidth = rect.rect.width / Mathf.Min(count, itemsPerLane);
            // The clamped factor scales quadRatio. With quadRatio (1, 2) and a factor of 25, each
            // quad is 25 by 50.
            var newQuadSize = quadRatio * Mathf.Clamp(newWidth, minFactor, maxFactor);
            // A factor of 25 keeps this false. Ten followers in a lane 200 wide give 20 and switch
            // to the small sprite.
            useSmallSprite = newWidth <= smallSpriteFactor;

            //Now calculate Max depth in current width.
            int maxItems = itemsPerLane * 4;
            // At most four lanes are drawn; followers beyond itemsPerLane times four are left out
            // of the mesh.
            int itemsToShow = Mathf.Min(followers.Count, maxItems);

            int itemIndexInLane = 0;
            int currentStack = 0;
            for (int itemIndex = 0; itemIndex < itemsToShow; itemIndex++) {
                // The lane index is passed negated, so each next quad steps leftward from the
                // origin. Each new stack sits one quad height higher.
                CalculateQuad(followers[itemIndex], newQuadSize, GetQuadPos(-itemIndexInLane, currentStack, newQuadSize));

                itemIndexInLane++;
                // Moves on to the next stack once a lane holds itemsPerLane quads.
                if (itemIndexInLane >= itemsPerLane) {
                    itemIndexInLane = 0;
                    currentStack++;
                }
            }

            // Finalise mesh buffers
            var m = new Mesh();
            // The vertex, color, normal and UV lists each hold four entries per quad, so their
            // counts match as Mesh requires.
            m.SetVertices(verts);
            m.SetColors(colors);
            m.SetNormals(normals);
            m.SetTriangles(triangles, 0);
            m.SetUVs(0, uv);
            //Now build the final mesh.
            meshImage.SetMesh(m);
        }

        /// <summary>
        /// Picks how many quads go in one lane. It first tries lanes sized so that two, then three,
        /// stacks fill the rect height, and returns the first whose total room exceeds count.
        /// Otherwise it falls back to count, capped at how many minimum-size quads fit across.
        /// Example: a 200 by 120 rect with quadRatio (1, 2). Two stacks give quads 30 wide and 6
        /// per lane; three give quads 20 wide and 10 per lane. So 10 followers get 6 per lane and
        /// 25 get 10.
        /// </summary>
        int GetLaneCapacity(int count) {
            //Start with max.
            var minSize = quadRatio * minFactor;
            // Lane capacity at the smallest allowed quad width.
            int maximum = Mathf.FloorToInt(rect.rect.width / minSize.x);
            //Then test capacity when there are shorter stacks per row.
            int potential = 0;
            for (int i = 2; i < 4; i++) {
                var targetY = rect.rect.height / i;
                var targetX = (quadRatio.x / quadRatio.y) * targetY;
                potential = Mathf.FloorToInt(rect.rect.width / targetX);
                if (count < potential * i) {
                    return potential;
                }
            }
            //Or use max value.
            if (count > maximum) {
                // Reached only when neither two nor three stacks had room; lanes are then capped
                // at the minimum-size count.
                return maximum;
            }
            //Or when we don't exceed it.
            return count;
        }

        /// <summary>
        /// Returns the next quad position in grid space.
        /// </summary>
        /// <param name="x">X.</param>
        /// <param name="y">Y.</param>
        Vector3 GetQuadPos(int x, int y, Vector2 size) {
            // Grid coordinates scaled by the quad size; BuildMesh passes an x of zero or less.
            return new Vector3((float)x * size.x, (float)y * size.y);
        }

        /// <summary>
        /// Appends one follower's quad. pos is the quad's bottom-right corner, and the quad reaches
        /// size.x to the left and size.y up. Each side is inset by padding times size over
        /// minFactor: padding (0.1, 0.1) on a 25 by 50 quad with minFactor 1 insets 2.5 and 5.
        /// Vertices go right-bottom, right-top, left-bottom, left-top, starting at the old
        /// verts.Count. This keeps the triangle indices pointing at this quad.
        /// </summary>
        void CalculateQuad(Follower f, Vector2 size, Vector3 pos) {
            //Must calculate the vertex index from the designated quad.
            int index = verts.Count;

            //Calculate the padding size based on the desired factor.
            var paddingValue = new Vector3(padding.x * (size.x / minFactor), padding.y * (size.y / minFactor));
            //Add quad
            verts.Add(pos + new Vector3(-paddingValue.x, paddingValue.y));
            verts.Add(pos + new Vector3(-paddingValue.x, size.y - paddingValue.y));
            verts.Add(pos + new Vector3(-size.x + paddingValue.x, paddingValue.y, 0));
            verts.Add(pos + new Vector3(-size.x + paddingValue.x, size.y - paddingValue.y, 0));
            //Add the triangles
            triangles.AddRange(new int[] { index + 0, index + 1, index + 2 });
            // Second triangle of the quad, sharing vertices 1 and 2 with the first.
            triangles.AddRange(new int[] { index + 3, index + 2, index + 1 });

            // The UVs follow the vertex order with the cell's left edge on the right-hand
            // vertices, so the sprite is mirrored left to right. spriteIndex must be below columns
            // times rows.
            uv.Add(followerUV[f.spriteIndex].position);
            uv.Add(followerUV[f.spriteIndex].position + new Vector2(0, followerUV[f.spriteIndex].height));
            uv.Add(followerUV[f.spriteIndex].position + new Vector2(followerUV[f.spriteIndex].width, 0));
            uv.Add(followerUV[f.spriteIndex].position + followerUV[f.spriteIndex].size);

            //Add a color and a normal for each vertex.
            for (int i = 0; i < 4; i++) {
                // One color and one forward normal per vertex, so the whole quad gets a single
                // tint.
                colors.Add(GetColor(f));
                normals.Add(Vector3.forward);
            }
        }

        Color GetColor(Follower follower) {
            // Wounds take precedence over blessing, and both take precedence over deck state.
            if (follower.wounds > 0) {
                return followerWoundedColor;
            }
            if (follower.IsBlessed()) {
                return followerBlessedColor;
            }
            return follower.isInDeck ? followerDefaultColor : followerNotInDeckColor;
        }
        #endregion
    }
}
