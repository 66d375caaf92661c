/*
 * Builds a support code from the view where an error happened, an error category and a detail
 * number, printed as one hex string. Each factory picks the category from the type of detail enum
 * it receives. The view overloads fall back to ViewCodes.Unknown when the view is null. The
 * private constructor and private setters keep an instance fixed after creation.
 */
namespace SydeNex
{
    public class SupportCode
    {
        public ViewCodes ViewCode { get; private set; }

        public ErrorTypes ErrorType { get; private set; }

        public ushort ErrorDetailCode {get; private set;}

        /// <summary>
        /// Network details give ErrorTypes.NetworkError; the other overloads map API, environment,
        /// UI, background and engine details the same way.
        /// </summary>
        public static SupportCode create<V>(V view, NetworkErrorDetailCode network_detail_code)
            where V : IPrinovexView
        {
            return create(view == null ? ViewCodes.Unknown : view.ViewCode, network_detail_code);
        }

        public static SupportCode create(ViewCodes viewCode, NetworkErrorDetailCode networkDetailCode)
        {
            return new SupportCode(viewCode, ErrorTypes.NetworkError, (ushort)networkDetailCode);
        }

        public static SupportCode create<V>(V view, APIErrorDetailCode api_detail_code)
            where V : IPrinovexView
        {
            return create(view == null ? ViewCodes.Unknown : view.ViewCode, api_detail_code);
        }

        public static SupportCode create(ViewCodes viewCode, APIErrorDetailCode apiDetailCode)
        {
            return new SupportCode(viewCode, ErrorTypes.APIError, (ushort)apiDetailCode);
        }

        /// <summary>
        /// The environment overloads are spelled Create with a capital C, so calls must use that
        /// name.
        /// </summary>
        public static SupportCode Create<V>(V view, EnvironmentDetailCode enviroment_detail_code)
            where V : IPrinovexView
        {
            return Create(view == null ? ViewCodes.Unknown : view.ViewCode, enviroment_detail_code);
        }

        public static SupportCode Create(ViewCodes viewCode, EnvironmentDetailCode envDetailCode)
        {
            return new SupportCode(viewCode, ErrorTypes.EnvironmentError, (ushort)envDetailCode);
        }

        /// <summary>
        /// With no detail given, the code is a UI error with detail 0.
        /// </summary>
        public static SupportCode create<V>(V view)
            where V : IPrinovexView
        {
            return new SupportCode(view == null ? ViewCodes.Unknown : view.ViewCode, ErrorTypes.UIError, 0);
        }

        public static SupportCode create<V>(V view, UIDetailCode ui_detail_code)
            where V : IPrinovexView
        {
            return new SupportCode(view == null ? ViewCodes.Unknown : view.ViewCode, ErrorTypes.UIError, (ushort)ui_detail_code);
        }

        public static SupportCode create<V>(V view, BackGroundDetailCode background_detail_code)
            where V : IPrinovexView
        {
            return new SupportCode(view == null ? ViewCodes.Unknown : view.ViewCode, ErrorTypes.BackGroundError, (ushort)background_detail_code);
        }

        public static SupportCode create<V>(V view, EngineDetailCode engine_detail_code)
            where V : IPrinovexView
        {
            return new SupportCode(view == null ? ViewCodes.Unknown : view.ViewCode, ErrorTypes.EngineError, (ushort)engine_detail_code);
        }

        /// <summary>
        /// Format: 0x, then two hex digits each for view and error type, then four for the detail.
        /// Example: view 3, error type 2 and detail 11 give 0x0302000B.
        /// </summary>
        public override string ToString()
        {
            return "0x"
                + ((byte)ViewCode).ToString("X2")
                + ((byte)ErrorType).ToString("X2")
                + ErrorDetailCode.ToString("X4");
        }

        private SupportCode(ViewCodes view_code, ErrorTypes error_type, ushort detail_code)
        {
            ViewCode = view_code;
            ErrorType = error_type;
            ErrorDetailCode = detail_code;
        }

    }
}
