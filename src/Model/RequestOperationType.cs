namespace TelbeLia.Model
{
    /// <summary>
    /// These values serve as activity request codes, so each must stay distinct.
    /// </summary>
    public enum RequestOperationType
    {
        /// <summary>
        /// 自定义拍照返回
        /// </summary>
        PickPhotoRequestFromCustom = 0,
        /// <summary>
        /// 原生相机拍照返回
        /// </summary>
        PickPhotoRequestFromNative = 1,
        /// <summary>
        /// 原生上传图片返回
        /// </summary>
        SelectPhotoRequestFromNative = 2,
        /// <summary>
        /// 原生选择文件返回
        /// </summary>
        SelectFilesRequestFromNative = 3,

        /// <summary>
        /// 调用第三方应用返回
        /// </summary>
        CallThirdPartRequestCode = 4
    }
}
