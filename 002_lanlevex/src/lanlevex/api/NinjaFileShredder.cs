/*
 * Overwrites files in place with random bytes from the framework's cryptographic generator over
 * several passes, then optionally deletes them, reporting progress along the way. Shred resets the
 * shared counters and calls _Shred for each file. _Shred runs the passes, and WriteRandomData
 * writes each pass while updating the position fields that CallOnProgress turns into percentages.
 * A progress subscriber, or another thread through the Cancel property, can stop the work. Errors
 * become NinjaFileShredderException only when ThrowOnError is set and are otherwise swallowed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;


namespace lanlevex.api
{
    public class NinjaFileShredderException : Exception {
        
        public enum ErrorType { 
            UnknownError,
            FileNotFound,
            AccessViolation
        }

        public ErrorType ErrorCode { get; set; }
        public NinjaFileShredderException(ErrorType code, string error) : base(error) { 
            ErrorCode = code;
        }

    }

    public class NinjaFileShredder
    {
        public event EventHandler<NinjaFileShredderProgressEventArgs> OnProgress;

        public bool ThrowOnError { get; set; }
        public bool DeleteOnComplete { get; set; }
        public bool DontWriteData { get; set; }

        /// <summary>
        /// Progress state shared by the shredding methods and read by CallOnProgress. Each Shred
        /// call resets it, so one instance should run one shred at a time.
        /// </summary>
        protected int _currentFileIndex = 0;
        protected int _totalFileCount = 0;
        protected int _currentPassIndex = 0;
        protected int _totalPassCount = 0;
        protected string _currentFilename = string.Empty;
        protected long _currentFileSize = 0;
        protected long _currentFilePosition = 0;
        
        protected bool _cancel = false;
        protected object _lock = new object();

        /// <summary>
        /// Lock-guarded so that another thread can set it while Shred runs. It is checked at each
        /// progress report.
        /// </summary>
        public bool Cancel {
            get {
                var cancel = false;
                lock (_lock) {
                    cancel = _cancel;
                }
                return cancel;
            }
            set {
                lock (_lock) {
                    _cancel = value;
                }
            }
        }

        public NinjaFileShredder() {
            this.DeleteOnComplete = true;
            this.DontWriteData = false;
        }
 
        /// <summary>
        /// Passes defaults to 35. Each file is handled in turn, and a cancel reported after a file
        /// stops the remaining ones.
        /// </summary>
        public void Shred(List<string> files, int passes = 35)
        {
            // Cleared at the start so that a cancel from an earlier run does not stop this one.
            Cancel = false;
            try
            {
                ResetCounters(files.Count, passes);
                // _Shred catches its own errors. When ThrowOnError is off, a missing file is
                // skipped and the loop goes on to the next one.
                foreach (var filename in files) {
                    _Shred(filename, passes);
                    if (CallOnProgress()) {
                        break;
                    }
                    // Incremented after the report, so the report for the first file still counts
                    // zero finished files.
                    _currentFileIndex += 1;
                }
            }
            catch (FileNotFoundException fnf)
            {

                if (ThrowOnError) { 
                    throw new NinjaFileShredderException(NinjaFileShredderException.ErrorType.FileNotFound, fnf.Message);
                }
            }
            catch (NinjaFileShredderException sfe)
            {
                throw sfe;
            }
            catch (Exception e)
            {
                if (ThrowOnError)
                {
                    throw new NinjaFileShredderException(NinjaFileShredderException.ErrorType.UnknownError, e.Message);
                }
            }
        }

        /// <summary>
        /// Shreds a single file without the surrounding catch. Errors are handled inside _Shred the
        /// same way.
        /// </summary>
        public void Shred(string filename, int passes = 35)
        {
            Cancel = false;
            ResetCounters(1, passes);
            _Shred(filename, passes);
        }

        private void ResetCounters(int files, int passes) {
            _totalFileCount = files;
            _currentFileIndex = 0;

            _currentPassIndex = 0;
            _totalPassCount = passes;

            _currentFileSize = 0;
            _currentFilePosition = 0;

        }

		protected void _Shred(string filename, int passes) {
			try {
				_currentFilename = filename;
				_currentPassIndex = 0;

				// The length is read once, before any pass, and each pass writes exactly that many
				// bytes from the start of the file.
				FileInfo info = new FileInfo(filename);

				bool cancelled = false;

				// FileMode.Open throws FileNotFoundException for a missing file, which the handler
				// below reports as FileNotFound. The stream is write-only, so the existing bytes
				// are overwritten in place.
				using (FileStream stream = new FileStream(filename, FileMode.Open, 
						FileAccess.Write,
						FileShare.ReadWrite)) {

					for (int i = 0; i < passes; i++) {

						WriteRandomData(stream, info.Length);

						_currentPassIndex++;

						// Clearing the position after each pass means the report between passes
						// counts only whole passes.
						_currentFilePosition = 0;
						_currentFileSize = 0;

						if (CallOnProgress()) {
							cancelled = true;
							break;
						}
					}

				}
				// A cancelled run keeps the file.
				if (DeleteOnComplete && !cancelled) {
					File.Delete(filename);
				}

				// A final report after the file is finished or deleted. Its cancel result is not
				// checked here.
				CallOnProgress();
			}
			catch (FileNotFoundException fnf) {

				// Without ThrowOnError, a missing file ends this call quietly and leaves nothing
				// changed.
				if (ThrowOnError) {
					throw new NinjaFileShredderException(NinjaFileShredderException.ErrorType.FileNotFound, fnf.Message);
				}

			} catch (NinjaFileShredderException sfe) {

				throw sfe;

			} catch (Exception e) {
                // Any other failure, such as a denied write or delete, is reported as UnknownError
                // with the original message.
                if (ThrowOnError) {
                    throw new NinjaFileShredderException(NinjaFileShredderException.ErrorType.UnknownError, e.Message);
                }

            }
		
		}

        /// <summary>
        /// Builds and raises one progress event and returns true if either the event's Cancel or
        /// the Cancel property is set.
        /// </summary>
        private bool CallOnProgress()
        {
            var current = CalculatePercent(_currentFileIndex, _totalFileCount);
            var currentpass = CalculatePercent(_currentPassIndex, _totalPassCount);
            var currentFile = CalculatePercent(_currentFilePosition, _currentFileSize);

            var maxProgress = _totalFileCount * _totalPassCount;

            // Counts finished passes across all files. With 2 files and 35 passes, after file 0
            // and 10 passes of file 1, progress is 45 of 70, which is 64.29 percent.
            var progress = (_currentFileIndex * _totalPassCount ) + _currentPassIndex;
            current = CalculatePercent(progress, maxProgress);

            // Adds the current pass's byte progress as a share of one pass step. In the example
            // above, being 50 percent through a pass adds 50 / 70 = 0.71, giving 65.0.
            var currentFileMod = (currentFile == 0 ? 0 : currentFile / (_totalFileCount * _totalPassCount));
            current += currentFileMod;

            // PercentCompleteFile carries the pass percentage for the current file, not its byte
            // position.
            var arg = new NinjaFileShredderProgressEventArgs()
            {
                CurrentFile = _currentFilename,
                PercentCompleteTotal = current,
                PassNumber = _currentPassIndex,
                PercentCompleteFile = currentpass
            };

            if (OnProgress != null)
            {
                OnProgress(this, arg);
            }

            return arg.Cancel || Cancel;
        }

        /// <summary>
        /// Returns a percentage rounded to two places. A zero index or a zero count gives 0 and
        /// avoids dividing by zero. For example, 45 of 70 gives 64.29.
        /// </summary>
        public static double CalculatePercent(long index, long count) {
            if (index == 0 || count == 0) {
                return 0;
            }
            double percentComplete = (double)index / (double)count;
            var percent = Math.Round( (percentComplete * 100), 2);

            return percent;
        }

        /// <summary>
        /// Writes one pass over the file from offset 0 and records the length and position for
        /// progress reports.
        /// </summary>
        private void WriteRandomData(FileStream fileStream, long length) {

            fileStream.Seek(0, SeekOrigin.Begin);

            _currentFileSize = length;
            _currentFilePosition = 0;

            // A new generator is created for each pass and disposed at the end of it.
            using (var cryptoRandomDataGenerator = new RNGCryptoServiceProvider())
            {

                //For each pass, fill the file with random bytes.
                int readSize = 10240;
                var randomData = new byte[readSize];
                // Blocks of 10240 bytes, the last one cut to the file's length: a 15000-byte
                // file gets 10240 + 4760 bytes.
                for (long i = 0; i < length; i += readSize)
                {
                    // i always steps by the block size, so this is always 0 and a fresh random
                    // block is drawn for every write.
                    long remainder = (i % readSize);

                    if (remainder == 0) {
                        cryptoRandomDataGenerator.GetBytes(randomData);
                    }

                    // Because i moves in steps of 10240, this holds at 0 and then every 5,242,880
                    // bytes, which is 512 blocks.
                    if (i % (1048576) == 0)
                    {
                        _currentFilePosition = i;
                        if (CallOnProgress())
                        {
                            break;
                        }
                    }

                    // Math.Min shortens the last write to the bytes that remain, so the file never
                    // grows.
                    fileStream.Write(randomData, 0, (int)Math.Min(readSize, length - i));

                }
            }
        }



        /// <summary>
        /// Nested progress arguments. Cancel starts false, and a handler sets it to stop the
        /// shredding.
        /// </summary>
        public class NinjaFileShredderProgressEventArgs : EventArgs
        {
            public NinjaFileShredderProgressEventArgs() { Cancel = false; }
            public string CurrentFile { get; set; }
            public int PassNumber { get; set; }
            public double PercentCompleteFile { get; set; }
            public double PercentCompleteTotal { get; set; }
            public bool Cancel { get; set; }
        }
    }
}
