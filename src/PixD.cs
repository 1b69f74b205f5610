/*
 * A post-processing hook that passes each rendered camera image through mat, or copies it
 * unchanged when mat is unset; it also runs in the editor.
 */
using UnityEngine;

/// <summary>
/// 游戏渲染脚本，调用指定材质中的Shader处理屏幕图像
/// </summary>
[ExecuteInEditMode] //使脚本在编辑模式下也能执行
public class PixD : MonoBehaviour
{
    public Material mat; // 指定渲染材质

    // 渲染回调函数，用于处理图像
    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        //如果材质为空，则直接输出渲染
        if (mat == false)
        {
            Graphics.Blit(source, destination);
            return;
        }

        //调用材质中的shader实现图像处理
        Graphics.Blit(source, destination, mat);
    }
}
