/*
 * Runs an external program on a worker thread and waits for it in 100 ms steps. It kills the
 * program when RunTimeout runs out or when a callback sets Cancel. RunProcess stores the output,
 * the exit code or any exception in fields. RunGetOutput reads those fields only after the worker
 * has ended, and then returns the output or rethrows the stored error. Dispose releases the
 * process object created by the last run.
 */
namespace ant.youtube {
    using System;
    using System.Diagnostics;
    using System.Threading;
    
    
    public class TimeoutProcess : IDisposable {

		private Process _p = null;

		private Exception _error = null;

		public String ExePath { get; set; }

		public Int32 RunTimeout { get; set; }

		public String Arguments { get; set; }

		public Int32 ExitCode { get; set; }

		public String OutputString { get; set; }

		public event EventHandler<TimeoutProcessCallbackArgs> OnCallback;

		public class TimeoutProcessCallbackArgs : EventArgs {

			public Boolean Cancel { get; set; }

			public TimeoutProcessCallbackArgs() {
			}
		}

		public TimeoutProcess() {
			this.RunTimeout = 60000;
			

		}

		public String RunGetOutput() {
			this._error = null;
			Thread thrd = new Thread(new ThreadStart(RunProcess));
			thrd.Start();

			int num = 0;

			float num2 = 100f;
			// This is the number of 100 ms ticks: the default of 60000 ms gives 600 ticks, and any
			// timeout under 100 ms still gets one tick.
			float num3 = Math.Max(this.RunTimeout / num2, 1f);
			Console.WriteLine(this.ExePath);
			while (thrd.IsAlive && num < num3) {
				Thread.Sleep((int)num2);
				
				

				if (OnCallback != null) {
					TimeoutProcessCallbackArgs args = new TimeoutProcessCallbackArgs();
					OnCallback(this, args);
					if (args.Cancel) {
						break;
					}
				}
				num++;
			}

			// A live worker here means the timeout ran out or a callback cancelled. The process is
			// killed, the worker is waited for, and then TimeoutProcessException is thrown.
			if (thrd.IsAlive) {
				if (this._p.IsRunning()) {
					this._p.Kill();
				}

				while (thrd.IsAlive) {
					Thread.Sleep(100);
				}
				throw new TimeoutProcessException();
			} else {
				if (this._error != null) {
					throw this._error;
				}
				// Return output
				return OutputString;
			}
		}

		private void RunProcess() {
			try {

				this._p = new Process();
				this._p.StartInfo.UseShellExecute = false;
				this._p.StartInfo.RedirectStandardOutput = true;
				this._p.StartInfo.FileName = ExePath;
				this._p.StartInfo.Arguments = Arguments;
				this._p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				this._p.StartInfo.CreateNoWindow = true;
				this._p.Start();

				// Reading all output before WaitForExit keeps a full output pipe from blocking the
				// child while this thread waits for it to exit.
				this.OutputString = _p.StandardOutput.ReadToEnd();


				this._p.WaitForExit();

				this.ExitCode = _p.ExitCode;


			} catch (ThreadAbortException) {
				if(this._p.IsRunning()) {
					this._p.Kill();
				}
			} catch (Exception ex) {
				this._error = ex;
			}
		}

		
		
        public void Dispose() {
			if(this._p != null) {
				this._p.Dispose();
			}
			this._p = null;
        }
		
		public class TimeoutProcessException : Exception {
			
		}

	}

}
