/*
 * Base class for WPF value converters that lets subclasses write strongly typed conversions while
 * the object-typed IValueConverter methods do the pattern matching.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Prinovex.Model.Converter
{
    /// <summary>
    /// <para>
    /// <see cref="IValueConverter"/> 型のオブジェクトを作る場合、
    /// この クラスを継承すると楽になるかもしれない<br />
    /// IEnumerable<T>で渡ってくる型にも対応しているので、
    /// いちいち書く必要はない
    /// </para>
    /// <para>
    /// 生成されるデータは不変である必要がある<br />
    /// </para>
    /// </summary>
    /// <typeparam name="T">変換元</typeparam>
    /// <typeparam name="U">変換後</typeparam>
    public abstract class ValueConverterBase<T, U> : IValueConverter
    {
        public abstract U Convert(T value, Type targetType, object parameter, CultureInfo culture);

        public abstract T ConvertBack(U value, Type targetType, object parameter, CultureInfo culture);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // T is tried before IEnumerable<T>, so a value that is both is converted as one item;
            // null matches neither pattern and yields null, as does any other type.
            switch (value)
            {
                case T t:
                    return Convert(t, targetType, parameter, culture);

                case IEnumerable<T> tenumerator:
                    // Returns a lazy sequence where the typed Convert runs per item only when the
                    // binding enumerates it, e.g. a List<int> {1, 2} becomes two converted values.
                    return tenumerator.Select(t => Convert(t, targetType, parameter, culture));
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case U u:
                    return ConvertBack(u, targetType, parameter, culture);

                case IEnumerable<U> uenumerator:
                    return uenumerator.Select(u => ConvertBack(u, targetType, parameter, culture));
            }
            return null;
        }
    }
}
