using System.Collections;

namespace EvteNix.DataMatrix
{
	/// <summary>
	/// DataMatrixSymbolPlacement fills the Data Matrix symbol with the codewords, using the ECC 200 placement algorithm,
	/// and adds the finder and timing patterns around each data region.
	/// </summary>
	internal class DataMatrixSymbolPlacement
	{
		int _nrow;          // the number of rows in the mapping matrix
		int _ncol;          // the number of columns in the mapping matrix
		int[] _array;		// placement map of NROW * NCOL entries, each 10*codeword + bit

		public DataMatrixSymbolPlacement()
		{
		}

		void Module(int row, int col, int chr, int bit) 
		{
			if(row < 0)										// row above the top edge
			{
				// Example: with 10 rows, row -1 becomes 9 and col shifts by 4-(14%8) = -2.
				row += _nrow; col += 4-((_nrow+4) % 8);		// wrap around the matrix
			}
			if(col < 0)										// column left of the left edge
			{
				col += _ncol; row += 4-((_ncol+4) % 8);		// wrap around the matrix
			}
			// Stored values are 10*chr+bit with chr from 1 and bit 1 to 8, so every placed module
			// is at least 11 and 0 means free.
			_array[row*_ncol + col] = 10*chr + bit;
		}
		void Utah(int row, int col, int chr) 
		{
			Module(row-2, col-2, chr, 1);
			Module(row-2, col-1, chr, 2);
			Module(row-1, col-2, chr, 3);
			Module(row-1, col-1, chr, 4);
			Module(row-1, col  , chr, 5);
			Module(row  , col-2, chr, 6);
			Module(row  , col-1, chr, 7);
			Module(row  , col  , chr, 8);
		}
		void Corner1(int chr) 
		{
			Module(_nrow-1, 0     , chr,1);
			Module(_nrow-1, 1     , chr,2);
			Module(_nrow-1, 2     , chr,3);
			Module(0     , _ncol-2, chr,4);
			Module(0     , _ncol-1, chr,5);
			Module(1     , _ncol-1, chr,6);
			Module(2     , _ncol-1, chr,7);
			Module(3     , _ncol-1, chr,8);
		}
		void Corner2(int chr) 
		{
			Module(_nrow-3, 0     , chr,1);
			Module(_nrow-2, 0     , chr,2);
			Module(_nrow-1, 0     , chr,3);
			Module(0     , _ncol-4, chr,4);
			Module(0     , _ncol-3, chr,5);
			Module(0     , _ncol-2, chr,6);
			Module(0     , _ncol-1, chr,7);
			Module(1     , _ncol-1, chr,8);
		}
		void Corner3(int chr) 
		{
			Module(_nrow-3, 0     , chr,1);
			Module(_nrow-2, 0     , chr,2);
			Module(_nrow-1, 0     , chr,3);
			Module(0     , _ncol-2, chr,4);
			Module(0     , _ncol-1, chr,5);
			Module(1     , _ncol-1, chr,6);
			Module(2     , _ncol-1, chr,7);
			Module(3     , _ncol-1, chr,8);
		}
		void Corner4(int chr) 
		{
			Module(_nrow-1, 0     , chr,1);
			Module(_nrow-1, _ncol-1, chr,2);
			Module(0     , _ncol-3, chr,3);
			Module(0     , _ncol-2, chr,4);
			Module(0     , _ncol-1, chr,5);
			Module(1     , _ncol-3, chr,6);
			Module(1     , _ncol-2, chr,7);
			Module(1     , _ncol-1, chr,8);
		}
		/**
		 * Builds the placement map: for every module the codeword number and bit it carries
		*/
		void Ecc200() 
		{
			int row, col;
			for(row = 0; (row < _nrow); row++) 
			{
				// clear the entire matrix, 0 marks a module that has not been placed yet
				for(col = 0; (col < _ncol); col++) 
				{
					_array[row*_ncol + col] = 0;
				}
			}
			int chr= 1;		// the number of the next codeword to place
			row = 4;		// starting row of the placement
			col = 0;		// starting column of the placement
			while(true) 
			{
				if(row==_nrow && col==0) Corner1(chr++);
				if(row==_nrow-2 && col==0 && (_ncol%4)!=0) Corner2(chr++);
				if(row==_nrow-2 && col==0 && (_ncol%8)==4) Corner3(chr++);
				if(row==_nrow+4 && col==2 && (_ncol%8)==0) Corner4(chr++);

				// sweep upward and to the right
				do 
				{
					// Modules already taken by a corner pattern are skipped, and positions outside
					// the matrix are only stepped over.
					if(row < _nrow && col >= 0 && (_array[row*_ncol + col]==0)) Utah(row, col, chr++);
					row -= 2;
					col += 2;
				} while(row>=0 && col<_ncol);

				row += 1;
				col += 3;

				// sweep downward and to the left
				do 
				{
					if(row >= 0 && col < _ncol && (_array[row*_ncol + col]==0)) Utah(row, col, chr++);
					row += 2;
					col -= 2;
				} while(row<_nrow && col>=0);

				row += 3;
				col += 1;

				// stop when the whole matrix has been covered
				if(row>=_nrow && col>=_ncol) break;
			}

			// fill the unused modules in the lower right corner if they were not placed
			if(_array[_nrow*_ncol-1]==0) 
			{
				// 1 cannot clash with a codeword entry (always 11 or more); it only marks these
				// two modules as filled.
				_array[_nrow*_ncol-1]=1;
				_array[(_nrow-1)*_ncol-2]=1;
			}
		}

		/**
		 * Places the codewords into the symbol and adds the finder and timing patterns around each data region.
		*/
		public void FillDotArray(out BitArray dotArray, byte[] codewords, SymbolDesc sym)
		{
			_nrow=sym.MappingMatrixSizeRows;
			_ncol=sym.MappingMatrixSizeCols;
			_array=new int[_nrow*_ncol];
			Ecc200();

			bool[] dat = new bool[_ncol*_nrow];
			// the unused modules in the lower right corner are always dark
			dat[_ncol*_nrow-1]=true;          
			dat[_ncol*(_nrow-1)-2]=true;

			// codewords must hold at least DataCodewords+ErrorCodewords bytes.
			for (int p=0; p < (sym.DataCodewords+sym.ErrorCodewords); p++) 
			{
				byte currByte = codewords[p];
				for(int m=128,n=1;m>=1;m/=2,n++) 
				{
					bool bit = ((currByte&m)!=0);
					// n=1 is the most significant bit; for example, bit 1 of codeword 3 is looked
					// up as 31.
					int idx = (p+1)*10+n;

					int row=0, col=0;
					for(int y=0;y<_nrow;y++)
						for(int x=0;x<_ncol;x++)
							if(idx==_array[y*_ncol+x]){ row=y; col=x; y=_nrow; x=_ncol;}
					dat[_ncol*row+col] = bit;
				}
			}
			dotArray = new BitArray(sym.SymbolSizeCols*sym.SymbolSizeRows, false);

			int regionRows = sym.DataRegionSizeRows;
			int regionCols = sym.DataRegionSizeCols;
			int cnt=0;
			for(int y2=0; y2 < sym.SymbolSizeRows; y2++) 
			{
				// Each data region is framed: alternating dots on its top row, a solid row below
				// it, a solid left column and alternating dots in the right column.
				if(y2 % (regionRows+2) == 0) 
				{
					for(int x2=0; x2 < sym.SymbolSizeCols; x2++) if(x2%2==0) dotArray[y2*sym.SymbolSizeCols + x2]=true;
				} 
				else if(y2 % (regionRows+2) == regionRows+1) 
				{
					for(int x2=0; x2 < sym.SymbolSizeCols; x2++) dotArray[y2*sym.SymbolSizeCols + x2]=true;
				} 
				else 
				{
					for(int x2=0; x2 < sym.SymbolSizeCols; x2++) 
					{
						int idx = y2*sym.SymbolSizeCols + x2;
						if(x2 % (regionCols+2) == 0) 
						{
							dotArray[idx]=true;
						} 
						else if(x2 % (regionCols+2) == regionCols+1) 
						{
							if(y2%2!=0) dotArray[idx]=true;
						} 
						else 
						{
							// Interior modules are read from dat in row-major order, so each
							// symbol row needs exactly its share of mapping columns.
							dotArray[idx] = dat[cnt++];
						}
					}
				}
			}
		}
	}
}
