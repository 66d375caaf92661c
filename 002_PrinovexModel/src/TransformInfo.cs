using System;

namespace Prinovex.Model
{
    /// <summary>
    /// Layerが持つ座標やサイズ情報等をまとめた構造体
    /// </summary>
    public struct TransformInfo : IEquatable<TransformInfo>
    {
        /// <summary> 初期値 </summary>
        public static readonly TransformInfo Default = new TransformInfo
        {
            Translate = new Translate { X = 0, Y = 0 },
            ScaledSize = new MSize { Width = -1, Height = -1 },
            Angle = 0.0f
        };
        /// <summary> 並進成分 </summary>
        public Translate Translate { get; set; }
        /// <summary> スケーリング後のサイズ </summary>
        public MSize ScaledSize { get; set; }
        /// <summary> 回転量（度数法） </summary>
        public float Angle { get; set; }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="x">getX座標</param>
        /// <param name="y">getY座標</param>
        /// <param name="w">横</param>
        /// <param name="h">縦</param>
        /// <param name="angle">回転</param>
        public TransformInfo(int x = 0, int y = 0, int w = -1, int h = -1, float angle = 0.0f)
        {
            // Omitted w and h give -1, as in Default, but default(TransformInfo) and a
            // zero-argument new leave the size at 0 by 0, so the two starting states differ.
            this.Translate = new Translate { X = x, Y = y };
            this.ScaledSize = new MSize { Width = w, Height = h };
            this.Angle = angle;
        }
        /// <summary>
        /// 各メンバ変数を値渡しして返す
        /// </summary>
        /// <returns></returns>
        public TransformInfo clone()
        {
            // For a struct this zero-fills instead of running the optional-argument constructor;
            // every member is overwritten below, so the copy matches this.
            TransformInfo t = new TransformInfo();
            t.Translate = this.Translate;
            t.ScaledSize = this.ScaledSize;
            t.Angle = this.Angle;
            return t;
        }

        /// <summary>
        /// 並進
        /// </summary>
        /// <param name="offx">x方向の移動量</param>
        /// <param name="offy">y方向の移動量</param>
        public void translate(int offx, int offy)
        {
            // This is a mutable struct, so calling this on a copy changes only that copy, for
            // example a value read from a property or the readonly Default. The sums are unchecked
            // and wrap on int overflow.
            var x = this.Translate.X + offx;
            var y = this.Translate.Y + offy;
            this.Translate = new Translate { X = x, Y = y };
        }
        /// <summary>
        /// 並進
        /// </summary>
        /// <param name="new_x">移動先座標のX</param>
        /// <param name="new_y">移動先座標のY</param>
        public void translate_to(int new_x, int new_y)
        {
            this.Translate = new Translate { X = new_x, Y = new_y };
        }
        /// <summary>
        /// スケーリング後のサイズをセットする
        /// </summary>
        /// <param name="width">横幅</param>
        /// <param name="height">高さ</param>
        public void scaled_size(int width, int height)
        {
            this.ScaledSize = new MSize { Width = width, Height = height };
        }
        /// <summary>
        /// スケーリング後のサイズをセットする
        /// </summary>
        /// <param name="new_size">セットするサイズ</param>
        public void scaled_size(MSize new_size)
        {
            // Only Width and Height are copied into a new MSize.
            this.ScaledSize = new MSize { Width = new_size.Width, Height = new_size.Height };
        }
        /// <summary>
        /// 等しいかどうか
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Null or any other boxed type gives false.
            if (obj is TransformInfo)
            {
                return Equals((TransformInfo)obj);
            }
            return false;
        }
        /// <summary>
        /// ハッシュ値を計算する
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public bool Equals(TransformInfo info)
        {
            // Angle is compared exactly, so angles that differ only by float rounding make the
            // records unequal. Sizes of -1 compare like any other value.
            if (this.Translate.X == info.Translate.X &&
                this.Translate.Y == info.Translate.Y &&
                this.ScaledSize.Width == info.ScaledSize.Width &&
                this.ScaledSize.Height == info.ScaledSize.Height &&
                this.Angle == info.Angle)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 厳密等価演算子
        /// </summary>
        /// <param name="lhs"></param>
        /// <param name="rhs"></param>
        /// <returns></returns>
        public static bool operator ==(TransformInfo lhs, TransformInfo rhs)
        {
            return lhs.Equals(rhs);
        }
        /// <summary>
        /// 否定演算子
        /// </summary>
        /// <param name="lhs"></param>
        /// <param name="rhs"></param>
        /// <returns></returns>
        public static bool operator !=(TransformInfo lhs, TransformInfo rhs)
        {
            return !lhs.Equals(rhs);
        }
        /// <summary>
        /// 文字列化メソッド
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("{0}, {1}, 回転量: {2}",
                this.Translate, this.ScaledSize, this.Angle);
        }
    }
}
