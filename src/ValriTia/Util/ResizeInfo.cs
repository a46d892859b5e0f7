/*
 * Plain data holder for a resized image's width, height and trimming start coordinates.
 */
namespace ValriTia.Util
{
    public class ResizeInfo
    {
        //変換後の画像の横サイズ
        public int Width { get; set; }
        //変換後の画像の縦サイズ
        public int Height { get; set; }
        //トリミング処理した場合、トリミング開始座標
        public int StartPosX { get; set; }
        public int StartPosY { get; set; }        
    }
}
