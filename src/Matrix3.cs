using System.Runtime.CompilerServices;

namespace GradFlash
{
    /// <summary>
    /// Holds three matrix values.
    /// </summary>
    internal struct Matrix3
    {
        /// <summary>
        /// Only three of the matrix entries are stored; the struct holds no fourth value.
        /// </summary>
        private readonly double _m11;
        private readonly double _m12;
        private readonly double _m21;

        /// <summary>
        /// Initializes a new instance of the <see cref="Matrix3"/> struct.
        /// </summary>
        /// <param name="m11">The m11.</param>
        /// <param name="m12">The m12.</param>
        /// <param name="m21">The m21.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Matrix3(double m11, double m12, double m21)
        {
        	// Fields are readonly, so a Matrix3 cannot change after construction; build a new one
        	// to alter any value.
        	_m11 = m11;
        	_m12 = m12;
        	_m21 = m21;
        }

        /// <summary>
        /// Gets the m 11.
        /// </summary>
        /// <value>The m 11.</value>
        public double M11
        {
        	// Getters only read fields and return them unchanged, so repeated reads give the same
        	// value.
        	[MethodImpl(MethodImplOptions.NoInlining)]
        	get
        	{
        		return _m11;
        	}
        }

        /// <summary>
        /// Gets the m 12.
        /// </summary>
        /// <value>The m 12.</value>
        public double M12
        {
        	[MethodImpl(MethodImplOptions.NoInlining)]
        	get
        	{
        		return _m12;
        	}
        }

        /// <summary>
        /// Gets the m 21.
        /// </summary>
        /// <value>The m 21.</value>
        public double M21
        {
        	[MethodImpl(MethodImplOptions.NoInlining)]
        	get
        	{
        		return _m21;
        	}
        }
    }
}
