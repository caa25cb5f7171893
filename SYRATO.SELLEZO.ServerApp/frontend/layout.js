// Lays out the web root at build time. Usage: node layout.js <node_modules> <webroot> <dir with views>...
// 1. Copies the front-end libraries (installed by npm from package.json) into the folders and file names the web
//    app's bundles (BundleConfig.cs) and views name.
// 2. Copies every file below a "Views" folder of the given directories (the .cshtml views of 027, which sit in
//    several project folders, and Views/web.config) to <webroot>/Views/ with the path after "Views/".
const fs = require('fs');
const path = require('path');
const [modules, root, ...viewDirs] = process.argv.slice(2);

const files = {
  'Scripts/lodash.js': 'lodash/lodash.js',
  'Scripts/lockr.js': 'lockr/lockr.js',
  'Scripts/snackbar.js': 'snackbarjs/dist/snackbar.min.js',
  'Scripts/bootstrap-switch.js': 'bootstrap-switch/dist/js/bootstrap-switch.js',
  'Scripts/bootbox.js': 'bootbox/dist/bootbox.all.min.js',
  'Scripts/bootstrap-treeview.js': 'bootstrap-treeview/dist/bootstrap-treeview.min.js',
  'Scripts/selectize.js': 'selectize/dist/js/standalone/selectize.js',
  'Scripts/bootstrap.js': 'bootstrap/dist/js/bootstrap.js',
  'Scripts/bootstrap-dialog.js': 'bootstrap3-dialog/dist/js/bootstrap-dialog.js',
  'Scripts/respond.js': 'respond.js/dest/respond.src.js',
  'Scripts/jquery-2.2.4.js': 'jquery/dist/jquery.js',
  'Scripts/jquery-ui.js': 'jquery-ui-dist/jquery-ui.js',
  'Scripts/jquery.fileupload.js': 'blueimp-file-upload/js/jquery.fileupload.js',
  'Scripts/jquery.iframe-transport.js': 'blueimp-file-upload/js/jquery.iframe-transport.js',
  'Scripts/jquery.ui.widget.js': 'blueimp-file-upload/js/vendor/jquery.ui.widget.js',
  'Scripts/jquery.validate.js': 'jquery-validation/dist/jquery.validate.js',
  'Scripts/jquery.validate.unobtrusive.js': 'jquery-validation-unobtrusive/dist/jquery.validate.unobtrusive.js',
  'Scripts/jquery.validate.messages_de.js': 'jquery-validation/dist/localization/messages_de.js',
  'Scripts/jquery.steps.js': 'jquery-steps/build/jquery.steps.js',
  'Scripts/moment-with-locales.js': 'moment/min/moment-with-locales.js',
  'Scripts/DataTables/jquery.dataTables.js': 'datatables.net/js/jquery.dataTables.js',
  'Scripts/DataTables/dataTables.bootstrap.js': 'datatables.net-bs/js/dataTables.bootstrap.js',
  'Scripts/DataTables/dataTables.buttons.js': 'datatables.net-buttons/js/dataTables.buttons.js',
  'Scripts/DataTables/dataTables.select.js': 'datatables.net-select/js/dataTables.select.js',
  'Scripts/DataTables/buttons.bootstrap.js': 'datatables.net-buttons-bs/js/buttons.bootstrap.js',
  'Scripts/DataTables/buttons.print.js': 'datatables.net-buttons/js/buttons.print.js',
  'Scripts/DataTables/dataTables.rowGroup.js': 'datatables.net-rowgroup/js/dataTables.rowGroup.js',
  'Scripts/DataTables/datetime-moment.js': 'datatables.net-plugins/sorting/datetime-moment.js',
  'Scripts/jquery.signalR-2.4.3.js': 'signalr/jquery.signalR.js',
  'Scripts/material/material.js': 'bootstrap-material-design/dist/js/material.js',
  'Scripts/material/ripples.js': 'bootstrap-material-design/dist/js/ripples.js',
  'Scripts/jquery.toast.min.js': 'jquery-toast-plugin/dist/jquery.toast.min.js',
  'Scripts/knockout-3.5.1.js': 'knockout/build/output/knockout-latest.debug.js',
  'Scripts/knockout-switch-case.js': 'knockout-switch-case/knockout-switch-case.js',
  'Scripts/Chart.js': 'chart.js/dist/Chart.js',
  'Scripts/chartjs-plugin-datalabels.js': 'chartjs-plugin-datalabels/dist/chartjs-plugin-datalabels.js',
  'Content/bootstrap.css': 'bootstrap/dist/css/bootstrap.css',
  'Content/bootstrap-dialog.css': 'bootstrap3-dialog/dist/css/bootstrap-dialog.css',
  'Content/bootstrap-treeview.css': 'bootstrap-treeview/dist/bootstrap-treeview.min.css',
  'Content/bootstrap-switch.css': 'bootstrap-switch/dist/css/bootstrap3/bootstrap-switch.css',
  'Content/materialdesignicons.css': '@mdi/font/css/materialdesignicons.css',
  'Content/materialdesignicons.css.map': '@mdi/font/css/materialdesignicons.css.map',
  'Content/materialdesignicons.min.css': '@mdi/font/css/materialdesignicons.min.css',
  'Content/materialdesignicons.min.css.map': '@mdi/font/css/materialdesignicons.min.css.map',
  'Content/font-awesome.css': 'font-awesome/css/font-awesome.css',
  'Content/font-awesome-animation.css': 'font-awesome-animation/css/font-awesome-animation.css',
  'Content/DataTables/css/dataTables.bootstrap.css': 'datatables.net-bs/css/dataTables.bootstrap.css',
  'Content/DataTables/css/select.dataTables.css': 'datatables.net-select-dt/css/select.dataTables.css',
  'Content/DataTables/css/rowGroup.bootstrap.css': 'datatables.net-rowgroup-bs/css/rowGroup.bootstrap.css',
  'Content/DataTables/German.json': 'datatables.net-plugins/i18n/de-DE.json',
  'Content/selectize.bootstrap3.css': 'selectize/dist/css/selectize.bootstrap3.css',
  'Content/snackbar.css': 'snackbarjs/dist/snackbar.css',
  'Content/animate.css': 'animate.css/animate.css',
  'Content/flag-icon.css': 'flag-icon-css/css/flag-icon.css',
  'Content/jquery.toast.min.css': 'jquery-toast-plugin/dist/jquery.toast.min.css',
};
// Folders the stylesheets reference relative to Content/ (fonts, flags).
const folders = {
  'fonts': ['bootstrap/dist/fonts', '@mdi/font/fonts', 'font-awesome/fonts'],
  'flags': ['flag-icon-css/flags'],
};

function copy(from, to) {
  fs.mkdirSync(path.dirname(to), { recursive: true });
  fs.copyFileSync(from, to);
}

for (const [target, source] of Object.entries(files))
  copy(path.join(modules, source), path.join(root, target));

function copyDir(from, to) {
  for (const entry of fs.readdirSync(from, { withFileTypes: true })) {
    const src = path.join(from, entry.name), dst = path.join(to, entry.name);
    if (entry.isDirectory()) copyDir(src, dst); else copy(src, dst);
  }
}
for (const [target, sources] of Object.entries(folders))
  for (const source of sources) copyDir(path.join(modules, source), path.join(root, target));

function walk(dir, visit) {
  for (const entry of fs.readdirSync(dir, { withFileTypes: true })) {
    const full = path.join(dir, entry.name);
    if (entry.isDirectory()) walk(full, visit); else visit(full);
  }
}
for (const dir of viewDirs)
  walk(dir, file => {
    const parts = file.split(path.sep);
    const at = parts.lastIndexOf('Views');
    if (at >= 0 && !file.endsWith('.cs'))
      copy(file, path.join(root, 'Views', ...parts.slice(at + 1)));
  });
