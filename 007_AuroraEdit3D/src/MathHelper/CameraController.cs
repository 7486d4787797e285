/*
 * Keeps a camera matrix and a look-at target, and rebuilds the matrix with LookAt whenever the
 * position or target changes, always using +Y as the up vector. The position is not stored on its
 * own; it is read back from the matrix, so changing the target keeps the current position. The
 * update and input handlers do nothing and return false, so subclasses can override them. Enable
 * only records a flag.
 */
using System.Windows.Media.Media3D;
using System.Windows.Input;

namespace Aurora.Edit3D.MathHelper
{
    public class CameraController
    {
        #region Members

        /// <summary>
        /// Only store of the camera position; GetPosition reads it from here.
        /// </summary>
        protected Matrix44 _CameraMatrix = new Matrix44();
        protected Vector3D _VectorTarget = new Vector3D(0, 0, 0);
        protected bool _bEnabled = true;

        #endregion

        #region Lifecycle

        public CameraController()
        {
            _CameraMatrix.BuildIdentity();
        }

        /// <summary>
        /// Takes the other controller's matrix and target; the enabled flag is not taken and keeps
        /// its default of true.
        /// </summary>
        public CameraController(CameraController controllerToCopy)
        {
            _CameraMatrix = controllerToCopy._CameraMatrix;
            _VectorTarget = controllerToCopy._VectorTarget;
        }

        #endregion

        #region Methods

        internal Matrix44 GetMatrix()
        {
            return _CameraMatrix;
        }

        /// <summary>
        /// 获得当前摄像机的位置
        /// </summary>
        /// <returns></returns>
        public virtual Vector3D GetPosition()
        {
            return _CameraMatrix.positionVector;
        }

        /// <summary>
        /// 设置摄像机位置，以便更新摄像机矩阵
        /// </summary>
        /// <param name="newPosition"></param>
        public virtual void SetPosition(Vector3D newPosition)
        {
            // The stored target is reused, so moving the camera keeps it aimed at the same point.
            _CameraMatrix.LookAt(newPosition, _VectorTarget, new Vector3D(0, 1, 0));
        }

        /// <summary>
        /// 设置摄像机目标，以便更新摄像机矩阵
        /// </summary>
        /// <param name="newTarget"></param>
        public virtual void SetTarget(Vector3D newTarget)
        {
            _VectorTarget = newTarget;
            // The position is read before LookAt rewrites the matrix, so the old position carries
            // into the new matrix.
            _CameraMatrix.LookAt(GetPosition(), _VectorTarget, new Vector3D(0, 1, 0));

        }

        /// <summary>
        /// 设置参考目标，以便更新摄像机的矩阵
        /// </summary>
        /// <param name="newTarget"></param>
        public virtual void SetReferenceTarget(Vector3D newTarget)
        {
            // Does the same as SetTarget: it replaces the target and re-aims from the current
            // position.
            _VectorTarget = newTarget;
            _CameraMatrix.LookAt(GetPosition(), _VectorTarget, new Vector3D(0, 1, 0));
        }

        /// <summary>
        /// 摄像机是否可用
        /// </summary>
        public virtual bool Enable
        {
            set { _bEnabled = value; }
        }

        public virtual void Update(float timeTick)
        {

        }

        public virtual bool HandleKeyInput(Key kc, bool keyDown, bool repeat)
        {
            // Returning false reports the input as not handled; subclasses return true to consume
            // it.
            return false;
        }

        public virtual bool HandleMouseLButtonDown(int X, int Y)
        {
            return false;
        }

        public virtual bool HandleMouseLButtonUp(int X, int Y)
        {
            return false;
        }

        public virtual bool HandleMouseMove(int X, int Y)
        {
            return false;
        }

         public virtual bool HandleMouseWheel(int X, int Y, int wheelDelta)
        {
            return false;
        }
        #endregion
    }
}
